/*
 * Exposes an inspector array of timeline character objects; nothing else happens.
 */
using UnityEngine;

public class SaveTimelinePositions : MonoBehaviour
{

    public GameObject[] timelineCharacters;

    void Start()
    {

    }

    void Update()
    {
        
    }
}
