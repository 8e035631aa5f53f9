/*
 * Player-selection screen with two layouts. In 2D it instantiates every player prefab on each
 * enable, and either slides the camera to the chosen one or shows only that one. In 3D it uses
 * pre-generated players with a lock, coin and buy-button object for each index. SelectedPlayer,
 * loaded from GameConstants on enable, is the index shared by all these arrays and by playerPrice.
 * Update eases the camera toward moveToTransform and the pack scrollbar toward
 * scrollValues[packNumber]. OK and Buy check the player's unlock key, deduct coins and store the
 * choice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSelectionListener : MonoBehaviour
{
    public enum CanvasDimension { Three_D, Two_D }
    public CanvasDimension canvasDimension;

    public enum SelectionProcess { MoveCamera, EnableDisable }
    public SelectionProcess selectionProcess;

    /// <summary>
    /// Rebuilt by InstantiatePlayers in 2D mode.
    /// </summary>
    public GameObject[] players;

    /// <summary>
    /// Index into players, buyButtons, Locks, coins, generatedPlayers and
    /// GameConstants.playerPrice.
    /// </summary>
    int SelectedPlayer;

    #region Camera move process features
    public GameObject playersContainer;
    public Camera playerSelectionCamera;
    public RawImage imageToDisplayPlayers;
    public Transform moveToTransform;
    #endregion

    #region Obtain and Select Players features
    /// <summary>
    /// buy Button is Colored sprite if player is not purchased
    /// </summary>
    public Image buyButton;

    /// <summary>
    /// Little white Button below Player if player is purchased
    /// </summary>
    public Image selectedPlayerImage;
    public Sprite lockedSprite;
    public Sprite unlockedSprite;

    public GameObject onLockedObjects;
    public GameObject onUnlockedObjects;

    public GameObject playerShadowPrefab;
    #endregion

    /// <summary>
    /// Only element 0 is written, in InstantiatePlayers.
    /// </summary>
    float[] positions;

    /// <summary>
    /// While true, Update moves the camera toward moveToTransform.
    /// </summary>
    bool move;
    /// <summary>
    /// World-space target used only to decide when the camera has arrived.
    /// </summary>
    Vector3 moveTo;

    #region For 3Dmenu
    /// <summary>
    /// for 3D menu Buy Buttons
    /// </summary>
    [Header("For 3D Menu")]
    [ContextMenuItem("Select All", "SelectAllBuyButtons")]
    public GameObject[] buyButtons;
    /// <summary>
    /// Locks parent for 3D menu players
    /// </summary>
    public GameObject[] Locks;
    /// <summary>
    /// Coins parent for 3d meun players
    /// </summary>
    public GameObject[] coins;   //to show = show parent & show locks parent & hide coins child


    #region Scroll View Features
    public GameObject[] playersPack;
    /// <summary>
    /// Index into scrollValues, changed by the pack buttons with wrap-around.
    /// </summary>
    int packNumber;
    [Space(7)]
    public ScrollRect scrollRect;
    public RectTransform contentPanel;
    public Scrollbar horizontalScrollBar;    
    [ContextMenuItem("Set scroll values", "SetScrollValues")]
    public float[] scrollValues;
    /// <summary>
    /// Seconds since the scrollbar move started; it also serves as the Lerp factor.
    /// </summary>
    float t;
    bool moveScrollBar;
    /// <summary>
    /// Spacing between neighboring scrollValues.
    /// </summary>
    float offset;
    #endregion

    #endregion


    /// <summary>
    /// used to move to last player when selected player changes, Just only 2d Menu Players
    /// </summary>
    int lastPlayer;


    /// <summary>
    /// Index whose buy button SetSelectedPlayer last showed, so the next call can hide it.
    /// </summary>
    int lastSelectedPlayer;


    #region EditorMode
    [Header("To instantiate players in Menu")]
    [Space(10)]
    #region Just for Edit mode
    [Header("Just for Edit mode")]
    public GameObject contentMenu;
    [Space(5)]
    public Vector3 playerLocalPosition;
    public Vector3 playerLocalRotation;
    public Vector3 playerLocalSize;
    [Space(5)]
    public LayerMask layerToAssign;
    [Space(5)]
    public GameObject btnBuy;
    [Space(5)]
    public bool shouldAttachButtonEvent = false;
    [Space(5)]
    public PrefabsContainer prefabsContainer;
    [Space(5)]
    [Tooltip("This is just for the edit mode: Generate player inside the buttons")] public GameObject[] playersToAssign;
    [SerializeField] GameObject[] childButtons;
    #endregion
    #endregion

    #region Private Variable
    public float scrollSpeed = 1.2f;
    /// <summary>
    /// 3D menu players, indexed like buyButtons.
    /// </summary>
    [SerializeField] List<GameObject> generatedPlayers = new List<GameObject>();
    #endregion

    private void Awake()
    {
        // Player 0 is always unlocked when the screen wakes.
        GameConstants.UnlockItem(GameConstants.playerString + 0);

        // The target starts at the camera, so the first move starts from where the camera is.
        moveToTransform.position = playerSelectionCamera.transform.position;

        // 2.5 times the screen size. For example, 1920x1080 gives 4800x2700.
        RenderTexture rt = new RenderTexture((int)(Screen.width * 2.5f), (int)(Screen.height * 2.5f), 25, RenderTextureFormat.ARGB32);
        playerSelectionCamera.targetTexture = rt;
        imageToDisplayPlayers.texture = rt;
    }

    private void Start()
    {
    }

    public void SetScrollValues()
    {
        int amount = playersPack.Length;
        scrollValues = new float[amount];

        scrollValues[0] = 0;

        // Even spacing from 0 to 1. For example, 5 packs give an offset of 0.25 and values 0,
        // 0.25, 0.5, 0.75 and 1.
        offset = 1f / (playersPack.Length - 1);


        // With one pack the loop does not run, and only 0 is kept.
        for (int i = 1; i < playersPack.Length; i++)
        {
            scrollValues[i] = scrollValues[i - 1] + offset;
        }
    }

    private void OnEnable()
    {
        SelectedPlayer = GameConstants.GetSelectedPlayer();
        switch (canvasDimension)
        {
            case CanvasDimension.Three_D:
                CheckLocks_3D();
                break;
            case CanvasDimension.Two_D:
                InstantiatePlayers();
                break;
            default:
                break;
        }

        // Every enable starts on the first pack.
        packNumber = 0;
        // Parents the marker under the saved player's buy-button slot.
        MoveSelectionSprite();
    }

    //Instantiate players for 2D Canvas
    void InstantiatePlayers()
    {
        // Every enable instantiates new players and shadows, and the earlier ones are destroyed.
        for (int i = 0; i < players.Length; i++)
        {
            // Earlier copies are destroyed first; on the first enable this runs over the Inspector
            // array.
            Destroy(players[i]);
        }
        players = new GameObject[PrefabsContainer.instance.Players.Length];
        // Sized to match the new players array.
        positions = new float[players.Length];

        for (int i = 0; i < PrefabsContainer.instance.Players.Length; i++)
        {
            players[i] = Instantiate(PrefabsContainer.instance.Players[i], playersContainer.transform) as GameObject;
            players[i].GetComponent<Animator>().runtimeAnimatorController = (RuntimeAnimatorController)Resources.Load("Menu_AnimController");

            // Players sit 5 units apart along local X; player 3 is at X = 15.
            float pos = i * 5f;
            players[i].transform.localEulerAngles = new Vector3(0f, 180f, 0f);

            switch (selectionProcess)
            {
                case SelectionProcess.MoveCamera:
                    players[i].transform.localPosition = Vector3.right * pos;
                    // The camera goes to the saved player.
                    if (i == SelectedPlayer) MovePlayer();
                    break;
                case SelectionProcess.EnableDisable:
                    players[i].transform.localPosition = Vector3.zero;
                    // Only the saved player stays visible.
                    players[i].gameObject.SetActive(i == SelectedPlayer);
                    break;
            }

            players[i].transform.localScale = Vector3.one;

            GameObject shadow = Instantiate(playerShadowPrefab, players[i].transform) as GameObject;
            // The shadow is a child placed 0.094 below the player's origin, so it moves and hides
            // with the player.
            shadow.transform.localPosition = new Vector3(0f, -0.094f, 0f);
        }

        positions[0] = players[0].transform.localPosition.x;
        CheckIfIsLocked();
    }

    private void Update()
    {
        if (move)
        {
            // Each frame covers a fifth of the remaining distance, so the speed depends on the
            // frame rate.
            playerSelectionCamera.transform.position = Vector3.Lerp(playerSelectionCamera.transform.position, moveToTransform.position, 0.2f);

            // Stops once the camera is within 0.01 of moveTo, which MovePlayer computes in world
            // space.
            if (Vector3.Distance(playerSelectionCamera.transform.position, moveTo) < 0.01f) move = false;
        }

        if (moveScrollBar)
        {
            // The Lerp factor reaches 1 after about one second. That snaps the bar to the target,
            // and the move ends.
            t += Time.deltaTime;
            horizontalScrollBar.value = Mathf.Lerp(horizontalScrollBar.value, scrollValues[packNumber], t);
            if (t >= 1f)
            {
                t = 0;
                moveScrollBar = false;
            }
        }
    }

    /// <summary>
    /// Selects next player in the 2D and 3D Selection menu
    /// </summary>
    public void NextPlayer()
    {
        lastPlayer = SelectedPlayer;

        SelectedPlayer++;

        // Wraps from the last player back to 0.
        if (SelectedPlayer >= players.Length) SelectedPlayer = 0;

        switch (selectionProcess)
        {
            case SelectionProcess.MoveCamera:
                MovePlayer();
                break;
            case SelectionProcess.EnableDisable:
                players[SelectedPlayer].gameObject.SetActive(true);
                players[lastPlayer].gameObject.SetActive(false);
                break;
        }

        CheckIfIsLocked();
    }

    /// <summary>
    /// Selects the previous player in the 2D and 3D Selection menu
    /// </summary>
    public void PreviousPlayer()
    {
        lastPlayer = SelectedPlayer;

        SelectedPlayer--;

        // Wraps from 0 to the last player.
        if (SelectedPlayer < 0) SelectedPlayer = players.Length - 1;

        switch (selectionProcess)
        {
            case SelectionProcess.MoveCamera:
                MovePlayer();
                break;
            case SelectionProcess.EnableDisable:
                players[SelectedPlayer].gameObject.SetActive(true);
                players[lastPlayer].gameObject.SetActive(false);
                break;
        }

        CheckIfIsLocked();
    }

    void ShowNextPlayer()
    {
        players[SelectedPlayer].gameObject.SetActive(true);
    }

    void MovePlayer()
    {
        // The camera keeps its own Y and Z and takes only the player's X, stored here in world
        // space for the arrival check.
        moveTo = new Vector3(players[SelectedPlayer].transform.position.x, playerSelectionCamera.transform.position.y, playerSelectionCamera.transform.position.z);
        // The same target in local space, which Update lerps toward.
        moveToTransform.localPosition = new Vector3(players[SelectedPlayer].transform.localPosition.x, playerSelectionCamera.transform.localPosition.y, playerSelectionCamera.transform.localPosition.z);
        move = true;
    }

    void CheckIfIsLocked()
    {
        // True when the player is unlocked.
        bool Locked = GameConstants.isItemUnlocked(GameConstants.playerString + SelectedPlayer);
        if (Locked)
        {
            onUnlockedObjects.gameObject.SetActive(true);
            onLockedObjects.gameObject.SetActive(false);
            buyButton.sprite = unlockedSprite;
        }
        else
        {
            onUnlockedObjects.gameObject.SetActive(false);
            onLockedObjects.gameObject.SetActive(true);
            buyButton.sprite = lockedSprite;
        }
    }

    public void OKButton()
    {
        bool Locked = GameConstants.isItemUnlocked(GameConstants.playerString + SelectedPlayer);

        ZUIManager zui = FindObjectOfType<ZUIManager>();

        if (Locked)
        {
            GameConstants.SetSelectedPlayer(SelectedPlayer);
            // Only an unlocked player is stored and closes the menu; a locked one goes to Buy.
            zui.Back();
        }
        else
        {
            // After Buy, the lock objects and sprite refresh whether or not the purchase went
            // through.
            Buy();
            CheckIfIsLocked();
        }
    }

    /// <summary>
    /// Buy something
    /// </summary>
    public void Buy()
    {
        int playerCoins = GameConstants.GetCoins();
        // The price is indexed by player; with too few coins a popup opens and nothing changes.
        if (playerCoins < GameConstants.playerPrice[SelectedPlayer])
        {
            ZUIManager zui = FindObjectOfType<ZUIManager>();
            zui.OpenPopup("PopUp", "You dont have enough coins", "Alert", false);
            return;
        }
        // Unlocks first, then deducts the price, then hides that index's lock, coin and buy
        // objects.
        GameConstants.UnlockItem(GameConstants.playerString + SelectedPlayer);
        GameConstants.DeductCoins(GameConstants.playerPrice[SelectedPlayer]);

        Locks[SelectedPlayer].SetActive(false);
        coins[SelectedPlayer].SetActive(false);
        buyButtons[SelectedPlayer].SetActive(false);

        GameConstants.SetSelectedPlayer(SelectedPlayer);

        // The integer Random.Range gives 0 or 1, sent to the animator as the Selected float.
        int animation = UnityEngine.Random.Range(0, 2);
        generatedPlayers[SelectedPlayer].GetComponent<Animator>().SetFloat("Selected", animation);
        generatedPlayers[SelectedPlayer].GetComponent<Animator>().SetTrigger("Select");

        MoveSelectionSprite();
    }

    //Player is selected in 3D Menu
    public void SetSelectedPlayer(int player)
    {
        SelectedPlayer = player;

        // Hides the last shown buy button before this choice may show another.
        buyButtons[lastSelectedPlayer].SetActive(false);

        if (GameConstants.isItemUnlocked(GameConstants.playerString + SelectedPlayer))
        {
            GameConstants.SetSelectedPlayer(SelectedPlayer);

            int animation = UnityEngine.Random.Range(0, 2);
            generatedPlayers[SelectedPlayer].GetComponent<Animator>().SetFloat("Selected", animation);
            generatedPlayers[SelectedPlayer].GetComponent<Animator>().SetTrigger("Select");
        }
        else
        {
            buyButtons[SelectedPlayer].SetActive(true);
            // Remembered only for locked players, whose buy button is now shown.
            lastSelectedPlayer = SelectedPlayer;
        }

        MoveSelectionSprite();
    }

    //Was used to indentify which players are locked in 3D menu
    public void CheckLocks_3D()
    {
        GameConstants.UnlockItem(GameConstants.playerString + 0);
        for (int i = 0; i < generatedPlayers.Count; i++)
        {
            bool isUnlocked = GameConstants.isItemUnlocked(GameConstants.playerString + i);
            if (isUnlocked)
            {
                Locks[i].SetActive(false);
                coins[i].SetActive(false);
            }
            else
            {
                Locks[i].SetActive(false);
                coins[i].SetActive(true);
                // Child index 1 of each coin object must hold the TextMeshProUGUI that shows the
                // price.
                coins[i].transform.GetChild(1).GetComponent<TMPro.TextMeshProUGUI>().text = GameConstants.playerPrice[i].ToString();
            }

            buyButtons[i].SetActive(false);
        }
    }

    public void NextPlayersPack()
    {
        packNumber++;

        // Wraps past the last pack back to 0; the scrollbar then moves in Update.
        if (packNumber == playersPack.Length) packNumber = 0;

        t = 0;
        moveScrollBar = true;
    }

    public void PreviosPlayersPack()
    {
        packNumber--;

        // Wraps below 0 to the last pack.
        if (packNumber < 0) packNumber = playersPack.Length - 1;

        t = 0;
        moveScrollBar = true;
    }

    void MoveSelectionSprite()
    {
        // Reparents the marker to the selected slot and centers it there.
        selectedPlayerImage.transform.SetParent(buyButtons[SelectedPlayer].transform.parent);
        selectedPlayerImage.transform.localPosition = Vector3.zero;
    }
}
