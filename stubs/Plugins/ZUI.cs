// Replacement for the ZUI asset-store plugin (not ZUI itself): menus shown and hidden with the
// events a scene wires to them, popups found by name, and the button pulse (nothing is drawn).
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Menu : MonoBehaviour
{
    public Menu PreviousMenu;
    public UnityEvent OnShow = new UnityEvent();
    public UnityEvent OnHide = new UnityEvent();
    public UnityEvent OnShowCompleted = new UnityEvent();
    public UnityEvent OnHideCompleted = new UnityEvent();

    internal void Show()
    {
        gameObject.SetActive(true);
        OnShow.Invoke();
        OnShowCompleted.Invoke();
    }

    internal void Hide()
    {
        OnHide.Invoke();
        gameObject.SetActive(false);
        OnHideCompleted.Invoke();
    }
}

public class Popup : MonoBehaviour
{
    public TextMeshProUGUI title;
    public TextMeshProUGUI info;
}

public class ZUIManager : MonoBehaviour
{
    public Menu CurActiveMenu;
    public Popup[] AllPopups;
    public Popup CurActivePopup;

    // The first menu is shown when the scene starts, with its show events.
    void Start()
    {
        if (CurActiveMenu) CurActiveMenu.Show();
    }

    public void OpenMenu(Menu menu)
    {
        if (CurActiveMenu && CurActiveMenu != menu) CurActiveMenu.Hide();
        CurActiveMenu = menu;
        menu.Show();
    }

    public void Back()
    {
        if (CurActiveMenu && CurActiveMenu.PreviousMenu) OpenMenu(CurActiveMenu.PreviousMenu);
    }

    public void OpenPopup(string popupName, string info, string title, bool isRateUs)
    {
        foreach (Popup popup in AllPopups)
        {
            if (popup.name != popupName) continue;
            popup.title.text = title;
            popup.info.text = info;
            PopUpMenuListener listener = popup.GetComponent<PopUpMenuListener>();
            if (listener) listener.isRateUs = isRateUs;
            popup.gameObject.SetActive(false);
            popup.gameObject.SetActive(true);
            CurActivePopup = popup;
            return;
        }
        Debug.LogWarning("No popup named " + popupName);
    }

    public void ClosePopup()
    {
        if (CurActivePopup) CurActivePopup.gameObject.SetActive(false);
        CurActivePopup = null;
    }
}

public class UIAnimation : MonoBehaviour
{
    // The plugin pulses the button here; nothing is drawn in this replacement.
    public void Play() { }
}
