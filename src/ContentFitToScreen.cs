/*
 * Holds a content object reference; its Start and Update methods are empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentFitToScreen : MonoBehaviour
{
    private void Start()
    {
        
    }

    public GameObject content;
    void Update()
    {
        
    }
}
