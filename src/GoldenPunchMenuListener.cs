/*
 * Backs the golden-punch purchase menu. On start it shows how many punches a purchase grants, and
 * showing the menu pauses the game. Buying goes through IAPGameConstants, while AddPunches credits
 * the punches and plays a fly-in effect from punchOrigin.
 */
using UnityEngine;
using TMPro;

public class GoldenPunchMenuListener : MonoBehaviour
{
    #region Fields

    public TextMeshProUGUI punchesToGetTxt;
    public TextMeshProUGUI punchesPriceTxt;
    public GameObject punchOrigin;

    public CoinCollectFx coinFxManager;

    public int punchesToGet = 5;

    #endregion

    #region Unity Methods

    private void Start()
	{
        punchesToGetTxt.text = punchesToGet.ToString();
	}

    private void Update()
	{

	}

    #endregion

    #region Public Methods

    public void OnShow ()
	{
        GameConstants.PauseGame();
    }

    public void BuyGoldenPunch ()
	{
        IAPGameConstants.IAPBuyPunches();
	}

    public void AddPunches()
    {
        GameConstants.AddGoldenPunches(punchesToGet);
        coinFxManager.PlayPunchAnimation(punchesToGet, punchOrigin);
    }

    public void AssignCurrentPrev ()
	{
        ZUIManager manager = FindObjectOfType<ZUIManager>();

        Menu curM = GetComponent<Menu>();

        // When this menu is already the active one it is left alone, so its PreviousMenu never
        // points back to itself.
        if (manager.CurActiveMenu == curM)
            return;

        GetComponent<Menu>().PreviousMenu = manager.CurActiveMenu;
	}

    #endregion
}
