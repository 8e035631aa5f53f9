/*
 * Counts down to a sale time stored as a string in PlayerPrefs under saleTimeString. OnEnable
 * parses it, and Update formats the remaining time as hh:mm:ss each frame, showing zeros once
 * every part is zero or below. The context-menu helpers store a time two hours ahead and print the
 * remaining time. UnlockAllThese unlocks every player index listed in playersToSale.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using TMPro;

public class SaleMenuManager : MonoBehaviour
{
    public GameObject playerContainer;
    DateTime timeTillEnd, nextSaleTime;
    public TextMeshProUGUI remainingTimeTxt;
    public TimeSpan remainingTime;

    public List<GameObject> playersLoc = new List<GameObject>();
    public List<GameObject> players = new List<GameObject>();

    /// <summary>
    /// The Range attribute limits each entry to 0 through 12 in the Inspector.
    /// </summary>
    [Range(0, 12)]
    public int[] playersToSale = new int[9];

    public int[] saleMinutes = new int[] { 14, 22, 45, 30 };

    public int[] saleStartDays = new int[] { 4, 2, 5, 7, 1 }; //I am starting days from Monday because the system days start from Sunday

    void Start()
    {
    }

    [ContextMenu("Save Next Time")]
    public void SaveNextTime()
    {
        // Two hours from now on the local clock.
        DateTime nexttime = DateTime.Now.AddHours(2f);

        GameConstants.SaveSaletime(nexttime);

        // Read back from PlayerPrefs, so the text reflects the stored string.
        nextSaleTime = DateTime.Parse(PlayerPrefs.GetString(GameConstants.saleTimeString));
        remainingTime = nextSaleTime.Subtract(System.DateTime.Now);
        // Shows minutes and seconds only. Just after saving, about 1:59:59 remains and prints
        // 59:59.
        remainingTimeTxt.text = string.Format("{0:00}:{1:00}", remainingTime.Minutes, remainingTime.Seconds);
    }

    [ContextMenu("Show Time")]
    public void ShowTime()
    {
        nextSaleTime = DateTime.Parse(PlayerPrefs.GetString(GameConstants.saleTimeString));
        remainingTime = nextSaleTime.Subtract(DateTime.Now);
        // Zero is shown when the hour, minute and second parts are all zero or below.
        if (remainingTime.Hours <= 0 && remainingTime.Minutes <= 0 && remainingTime.Seconds <= 0)
        {
            Debug.Log("Time Ended", this.gameObject);
            remainingTimeTxt.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
        }
        else
        {
            Debug.Log("Time Remaining : " + remainingTime.Days, this.gameObject);
            remainingTimeTxt.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }

    }

    private void OnEnable()
    {
        // Parsed once per enable; Update reuses this value every frame.
        nextSaleTime = DateTime.Parse(PlayerPrefs.GetString(GameConstants.saleTimeString));
        remainingTime = nextSaleTime.Subtract(DateTime.Now);
    }

    private void Update()
    {
        remainingTime = nextSaleTime.Subtract(DateTime.Now);
        if (remainingTime.Hours <= 0 && remainingTime.Minutes <= 0 && remainingTime.Seconds <= 0)
        {
            remainingTimeTxt.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);
        }
        else
        {
            remainingTimeTxt.text = string.Format("{0:00}:{1:00}:{2:00}", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
    }

    public void UnlockAllThese()
    {
        for(int i=0; i< playersToSale.Length; i++)
        {
            // Builds the same playerString key form that PlayerSelectionListener checks.
            GameConstants.UnlockItem(GameConstants.playerString + playersToSale[i]);
        }
    }
}
