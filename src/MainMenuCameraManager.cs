/*
 * Eases the camera toward a target transform each frame and stops once it is within
 * distanceToStopMove; Move sets a new target and starts the motion again.
 */
using UnityEngine;

public class MainMenuCameraManager : MonoBehaviour
{
    [SerializeField]
    float distanceToStopMove;
    public Transform moveTo;
    [SerializeField]
    bool shouldMove = true;
    [SerializeField]
    float speedToMove = 1;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (moveTo != transform)
            if (shouldMove)
            {
                // Each frame closes the fraction speedToMove * deltaTime of the remaining gap, so
                // the approach slows and only a stop distance above zero ends it.
                transform.position = Vector3.Lerp(transform.position, moveTo.position, speedToMove * Time.deltaTime);
                transform.rotation = Quaternion.Slerp(transform.rotation, moveTo.rotation, speedToMove * Time.deltaTime);

                if (Vector3.Distance(transform.position, moveTo.position) < distanceToStopMove)
                {
                    shouldMove = false;
                }
            }
    }
    public void Move(Transform toPosition)
    {
        moveTo = toPosition;
        shouldMove = true;
    }
}
