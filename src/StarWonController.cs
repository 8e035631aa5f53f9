using UnityEngine;

/// <summary>
/// The stars on the level complete screen; ShowStars shows the first ones and hides the rest.
/// </summary>
public class StarWonController : MonoBehaviour
{
    public GameObject[] starObjects;

    public void ShowStars(int stars)
    {
        for (int i = 0; i < starObjects.Length; i++)
        {
            starObjects[i].SetActive(i < stars);
        }
    }
}
