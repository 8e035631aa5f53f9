/*
 * Runs the prize wheel menu. OnEnable reads the stored spin state, shows the spin or bonus video
 * button and leaves the wheel stopped. ResetSpin spends a spin, restarts the cooldown and clears
 * the stop flags, so Update turns the wheel in Lerp or curve mode until it rests and passes the
 * pointer's slot to OnRewarded. CollectReward then stores the prize, starts CoinCollectFx's fly
 * animation and waits for CoinCollectedEndEvent to restore the buttons. While no spin is allowed,
 * Update counts down to the stored next spin time; the time running out or a finished rewarded
 * video each grant a spin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class SpinMenuListener : MonoBehaviour
{

    #region Button General Parameters
    public GameObject spinButton;
    public GameObject collectButton;
    public GameObject bonusSpinButton;

    public Image collectThingImg;
    public TextMeshProUGUI collectQuantityTxt;
    public Sprite coinSprite;
    public Sprite goldenPunchSprite;
    public SpinPointerController spinPointerController;
    /// <summary>
    /// Set by OnRewarded; CollectReward needs it non-null.
    /// </summary>
    SpinReward rewardedWith;
    #endregion

    [Header("On Spin Hide or Deactivate")]
    public GameObject backButton;
    public GameObject punchPlusButton;

    #region Spin Parameters
    public enum SpinMethod { Lerp, ANIMATIONCURVE };
    [Header("Spinner Essentials")]
    public SpinMethod spinMethod;
    public GameObject spinner;
    /// <summary>
    /// Cached IsSpinAllowed result; it gates ResetSpin, the countdown in Update and the timer
    /// button.
    /// </summary>
    bool isSpinAllowed;
    /// <summary>
    /// Lerp mode's stop flag; SpinPointerController also stops recording slots while it is set.
    /// </summary>
    public bool isStopped = false;

    float speedMin = 0.19f;
    float speedMax = 0.195f;
    public float speed = 1; //-- Speed of rotation
    public float timerSpeed = 1;
    public float animationSpeed =1;
    public float completionSpeed = 0.1f;//-- Speed of Time for Animation
    
    public AnimationCurve animateLike;
    public float curvePosition = 0f;
    #endregion

    #region Spin Timer
    [Space(7)]
    [Header("To show timer")]
    public GameObject spinTimerButton;
    public TextMeshProUGUI spinTimerText;
    System.TimeSpan spinRemainingTime;
    System.DateTime spinNextTime;
    string spin_T;
    /// <summary>
    /// Curve mode: becomes true once curvePosition passes 0.9, which arms the stop test in Update.
    /// </summary>
    public bool check = false;
    public bool shouldStop = false;
    #endregion

    #region Resource Collecting
    [Space(7)]
    [Header("Collecting Coin")]
    public GameObject origin;
    float spin = 0; //-- Variable used to control the velocity of rotation
    float myTimer = 0f;
    float min = 0; //-- Variable used to control the velocity of rotation; Specifically for timer
    /// <summary>
    /// False during the Lerp speed-up and true during the slow-down; t runs from 0 to 1 in each
    /// phase.
    /// </summary>
    bool rotating = false;
    float t = 0;
    float max = 1; // --Variable used to control the velocity of rotation;    Specifically for timer
    #endregion

    public static SpinMenuListener instance;

    /// <summary>
    /// Only the first instance to wake is stored; later ones stay alive but can't be reached
    /// through instance.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }


    [Header("On Rewarded Video Opening")]
    public string rewardDescription = string.Empty;
    public string videoFailed = "Sorry. Try againg later";
    private void OnEnable()
    {
        isSpinAllowed = GameConstants.IsSpinAllowed();

        if (isSpinAllowed)
        {
            AnimateToSpin();
        }
        else
        {
            NoSpinLeft();

            spin_T = GameConstants.GetSpinTime();

            // With no stored time yet, one is stored first so Parse has a value; DateTime.Parse
            // throws on text that isn't a date.
            if(spin_T == string.Empty)
            {
                GameConstants.SetNextSpinTime();
                spin_T = GameConstants.GetSpinTime();
                spinNextTime = System.DateTime.Parse(spin_T);
            }
            else
            {
                spinNextTime = System.DateTime.Parse(spin_T);
            }
        }

        // Both modes start stopped so Update does not spin the wheel until ResetSpin clears
        // isStopped or shouldStop.
        switch (spinMethod)
        {
            case SpinMethod.Lerp:
                isStopped = true;
                break;
            case SpinMethod.ANIMATIONCURVE:
                // Starts stopped too, so only a spent spin turns the wheel to a prize.
                shouldStop = true;
                break;
        }
    }

    private void Update()
    {
        switch (spinMethod)
        {
            case SpinMethod.Lerp:

                // This runs every frame, even when stopped; a finished spin leaves spin at 0, so
                // the wheel rests.
                spinner.transform.Rotate(-transform.forward * spin * speed * Time.deltaTime);
                if (!isStopped)
                {
                    // Speed-up: spin follows t. ResetSpin starts t at 0.85, so with timerSpeed
                    // 0.19 full speed comes after about 0.8 s ((1 - 0.85) / 0.19), and then t
                    // resets for the slow-down.
                    if (spin < 1 && !rotating)
                    {
                        t += timerSpeed * Time.deltaTime;
                        spin = Mathf.Lerp(min, max, t);
                        if (spin >= 1f)
                        {
                            t = 0;
                        }
                    }
                    else
                    {
                        // Slow-down: spin falls from 1 to 0 over about 5.3 s at timerSpeed 0.19.
                        // At t >= 1 the pointer's slot, which must carry a SpinRewardContainer, is
                        // paid out once, since isStopped then skips this block.
                        rotating = true;
                        t += timerSpeed * Time.deltaTime;
                        spin = Mathf.Lerp(1, 0, t);
                        if (t >= 1)
                        {
                            isStopped = true;
                            OnRewarded(spinPointerController.lastCollidedGO.GetComponent<SpinRewardContainer>().reward);
                        }
                    }
                }

                break;
            case SpinMethod.ANIMATIONCURVE:

                if (!shouldStop)
                {
                    // The curve is sampled at Time.time * completionSpeed, and the wheel turns by
                    // animationSpeed times that value in degrees per frame, not scaled by
                    // deltaTime.
                    curvePosition = animateLike.Evaluate(Time.time * completionSpeed);

                    spinner.transform.Rotate(transform.forward * animationSpeed * animateLike.Evaluate(Time.time * completionSpeed));
                }

                // Stopping takes two steps: check waits for the curve to rise above 0.9, then
                // shouldStop waits for it to fall below 0.11, so a spin that starts on a low curve
                // value keeps turning.
                if (!check)
                {
                    check = curvePosition > 0.9f;
                }
                else if (!shouldStop)
                {
                    shouldStop = curvePosition < 0.11f;
                    // Once the wheel stops, the slot under the pointer is the prize, as in Lerp mode.
                    if (shouldStop)
                        OnRewarded(spinPointerController.lastCollidedGO.GetComponent<SpinRewardContainer>().reward);
                }

                

                break;
        }

        if (!isSpinAllowed)
        {
            spin_T = GameConstants.GetSpinTime();

            spinNextTime = System.DateTime.Parse(spin_T);

            // Days are tested too, so a remaining time of whole days with zero h/m/s still counts
            // down.
            spinRemainingTime = spinNextTime.Subtract(System.DateTime.Now);
            
            if (spinRemainingTime.Days <= 0 && spinRemainingTime.Hours <= 0 && spinRemainingTime.Minutes <= 0 && spinRemainingTime.Seconds <= 0)
            {
                spinTimerText.text = string.Format("{0:00}:{1:00}:{2:00}", 0, 0, 0);

                // The count is set to 1 rather than incremented; OnEnable then re-reads
                // IsSpinAllowed and resets the buttons and stop flags as it does on opening.
                GameConstants.SetSpin(1);
                Debug.Log("Added a new Spin", gameObject);
                OnEnable();
            }
            else
            {
                // TotalHours folds days into hours: 1 day 2 h 3 m 4 s shows as 26:03:04.
                spinTimerText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)spinRemainingTime.TotalHours, spinRemainingTime.Minutes, spinRemainingTime.Seconds);
            }

        }

        spinTimerButton.SetActive(!isSpinAllowed);
    }

    /// <summary>
    /// The enum has only Coin and GoldenPunch, so both prize types set the icon and the quantity.
    /// </summary>
    public void OnRewarded(SpinReward reward)
    {

        rewardedWith = reward;

        switch (reward.reward)
        {
            case SpinReward.RewardType.Coin:
                collectThingImg.sprite = coinSprite;
                collectQuantityTxt.text = reward.quantity.ToString();
                break;
            case SpinReward.RewardType.GoldenPunch:
                collectThingImg.sprite = goldenPunchSprite;
                collectQuantityTxt.text = reward.quantity.ToString();
                break;
        }

        spinButton.gameObject.SetActive(false);
        collectButton.gameObject.SetActive(true);
        bonusSpinButton.gameObject.SetActive(false);
        // This is re-read because ResetSpin already spent the spin; with none left, Update starts
        // the countdown.
        isSpinAllowed = GameConstants.IsSpinAllowed();
    }

    private void AnimateToSpin()
    {
        spinButton.gameObject.SetActive(true);
        collectButton.gameObject.SetActive(false);
        bonusSpinButton.gameObject.SetActive(false);
    }

    private void NoSpinLeft()
    {
        // Collect is hidden here but made interactable again, which undoes CollectReward's lock
        // for the next prize.
        collectButton.GetComponent<Button>().interactable = true;
        spinButton.gameObject.SetActive(false);
        collectButton.gameObject.SetActive(false);
        bonusSpinButton.gameObject.SetActive(true);
    }

    public void CollectReward()
    {
        // The button stays locked until the fly animation ends, so a second tap doesn't collect
        // again meanwhile.
        collectButton.GetComponent<Button>().interactable = false;
        EventManager.StartListening(EventManager.instance.CoinCollectedEndEvent, ShowBackButton);

        switch (rewardedWith.reward)
        {
            case SpinReward.RewardType.Coin:
                GameConstants.SetCoins(GameConstants.GetCoins() + rewardedWith.quantity, false);
                // Passing origin makes the icons fly from this menu's object; CoinCollectFx puts
                // its own origin back afterwards.
                HeaderMenuListener.instance.GetComponent<CoinCollectFx>().PlayCoinsAnimation(rewardedWith.quantity, origin);
                prevCoins = rewardedWith.quantity;
                StartCoroutine(PlayText());
                break;
            case SpinReward.RewardType.GoldenPunch:
                GameConstants.AddGoldenPunches(rewardedWith.quantity);
                HeaderMenuListener.instance.GetComponent<CoinCollectFx>().PlayPunchAnimation(rewardedWith.quantity, origin);
                prevCoins = rewardedWith.quantity;
                StartCoroutine(PlayText());
                break;
        }
    }

    int prevCoins;
    int currCoins;

    /// <summary>
    /// Counts the collect label down one per frame: with currCoins at 0 and a prize of 50,
    /// lengthTxt is -50, so the loop runs 50 times and the label goes 49, 48, … 0.
    /// </summary>
    IEnumerator PlayText()
    {
        int lengthTxt = currCoins - prevCoins;

        if (prevCoins > currCoins)
        {
            for (int i = 0; i > lengthTxt; i--)
            {
                prevCoins--;
                collectQuantityTxt.text = prevCoins.ToString();
                yield return new WaitForSeconds(0);
            }
        }


    }

    public void AddSpin()
    {
        // The countdown in Update stops once IsSpinAllowed agrees, since it only runs while
        // isSpinAllowed is false.
        GameConstants.SetSpin(GameConstants.GetSpins()+1);
        Debug.Log("Added a new spin", gameObject);
        isSpinAllowed = GameConstants.IsSpinAllowed();

        if (isSpinAllowed)
        {
            AnimateToSpin();
        }
    }

    public void ResetSpin()
    {

        

        if (isSpinAllowed)
        {
            HideBackButton();
            int spins = GameConstants.GetSpins();
            spins--;
            GameConstants.SetSpin(spins);
            // Storing the next spin time here restarts the cooldown that Update counts down once
            // spins run out.
            GameConstants.SetNextSpinTime();

            float speed = UnityEngine.Random.Range(speedMin,speedMax);
            timerSpeed = speed;

            spinner.transform.localEulerAngles = new Vector3(0, 0, 0);

            switch (spinMethod)
            {
                case SpinMethod.Lerp:
                    // Starting t at 0.85 skips most of the speed-up, so the wheel reaches full
                    // speed almost at once.
                    t = 0.85f;
                    spin = 0;
                    rotating = isStopped = false;

                    break;
                case SpinMethod.ANIMATIONCURVE:
                    shouldStop = check = false;
                    break;
            }

            spinButton.gameObject.SetActive(false);
    }
    }

    public void WatchVideo()
    {
        AdConstants.isRewardedAd = true;
        // Both handlers are added on each request and each one removes both, so only the first
        // outcome is handled.
        EventManager.StartListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StartListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);
        UnityAdListener.instance.ShowRewardedVideoAd();
    }

    private void ShowVideo()
    {
    }

    public void OnVideoCancelled()
    {
        ZUIManager uiMngr = FindObjectOfType<ZUIManager>();
        uiMngr.OpenPopup("PopUp", videoFailed, "Alert", false);
        StopListeningAds();
    }

    private void StopListeningAds() {
        EventManager.StopListening(EventManager.instance.OnRewardedAd_Completed, OnVideoCompleted);
        EventManager.StopListening(EventManager.instance.OnRewardedAd_NoVideo, OnVideoCancelled);
    }

    public void OnVideoCompleted()
    {
        AddSpin();
        StopListeningAds();
    }

    private void HideBackButton()
    {
        // The back and punch plus buttons stay locked from the spin onward until ShowBackButton
        // runs after the reward animation.
        backButton.SetActive(false);
        punchPlusButton.GetComponent<Button>().interactable = false;
    }

    private void ShowBackButton()
    {
        NoSpinLeft();
        // With spins still stored, the spin button comes back instead of the bonus video.
        if (isSpinAllowed)
            AnimateToSpin();
        backButton.SetActive(true);
        punchPlusButton.GetComponent<Button>().interactable = true;
        EventManager.StopListening(EventManager.instance.CoinCollectedEndEvent, ShowBackButton);
    }
}
