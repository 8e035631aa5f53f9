/*
 * The rate-us objects are shown or hidden by isRateUs on every enable. Both buttons close the
 * popup through the scene's ZUIManager before raising their event, so handlers run after the popup
 * has closed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Forwards popup button presses as EventManager events. OK and Cancel also close the popup.
/// </summary>
public class PopUpMenuListener : MonoBehaviour
{
    public GameObject rateUsComponents;
    public bool isRateUs;

    private void OnEnable()
    {
        if (isRateUs)
        {
            rateUsComponents.SetActive(true);
        }
        else
        {
            rateUsComponents.SetActive(false);
        }
    }

    public void OkButton()
    {
        ZUIManager zui = FindObjectOfType<ZUIManager>();
        zui.ClosePopup();

        // Event names come from the EventManager instance, which must exist.
        EventManager.TriggerEvent(EventManager.instance.Popup_OKButton);
    }

    public void CancelButton()
    {
        ZUIManager zui = FindObjectOfType<ZUIManager>();
        zui.ClosePopup();

        EventManager.TriggerEvent(EventManager.instance.Popup_Cancel);
    }
}
