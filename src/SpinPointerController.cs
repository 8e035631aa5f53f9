/*
 * Remembers the last wheel slot that overlaps the pointer, and keeps it fixed while the listener's
 * isStopped is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpinPointerController : MonoBehaviour
{
    public SpinMenuListener spinnerController;
    public GameObject lastCollidedGO;

    private void OnEnable()
    {
        lastCollidedGO = null;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (spinnerController.isStopped) { return; }

        lastCollidedGO = collision.gameObject;
    }

}
