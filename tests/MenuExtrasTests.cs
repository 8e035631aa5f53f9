/*
 * Drives the menu scene, and for sound and store a level scene, through the same entry points its
 * UI uses: Zui.OpenMenu and Back, button onClick handlers and the listeners' public methods. Time
 * moves only through StandIn.Frame and StandIn.Run, so each assertion sees the state after the
 * frames the test chose to run. Results are read back from the PlayerPrefs-backed GameConstants
 * getters, the texts and sprites shown, and the Printed log, where outside calls such as
 * vibration, URL opening, ads and the store leave lines. Ad and store outcomes are set beforehand
 * through StandIn.AdResult and StandIn.StorePays.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu scene's extras: 2D player selection, prize wheel, sale, settings, header, popup, sound.</summary>
public class MenuExtrasTests : GameTest
{
    /// <summary>
    /// Each access reads Scenes.Menu anew, so after a LoadScene(0) it yields whatever that load
    /// left there rather than the objects of an earlier scene.
    /// </summary>
    static Scenes.MenuScene M { get { return Scenes.Menu; } }

    /// <summary>
    /// Invokes the onClick listeners directly, with no pointer event; an object without a Button
    /// component throws a NullReferenceException here.
    /// </summary>
    static void Click(GameObject button) { button.GetComponent<Button>().onClick.Invoke(); }

    /// <summary>
    /// First throws if no sound has this name, and only the first generated source is returned.
    /// </summary>
    static AudioSource Source(string sound) { return AudioManager.instance.mySounds.First(s => s.soundName == sound).source[0]; }

    /// <summary>
    /// Positive when the stored moment lies ahead, negative once it has passed; a time saved two
    /// hours ahead gives about 2.0. The text is parsed with the current culture.
    /// </summary>
    static double HoursUntil(string stored) { return (DateTime.Parse(stored) - DateTime.Now).TotalHours; }

    // An hours:mm:ss text within two seconds of the time left.
    static void AssertCountdown(TimeSpan left, string text)
    {
        // Each part must be a plain integer, or int.Parse throws; fewer than three parts throws on
        // indexing. Hours above 23 are accepted, so "24:05:07" becomes one day, five minutes and
        // seven seconds.
        int[] parts = text.Split(':').Select(int.Parse).ToArray();
        TimeSpan shown = new TimeSpan(parts[0], parts[1], parts[2]);
        // The two-second band absorbs the time between computing the expected span and the menu
        // writing its text; left 2:05:07 against a shown 2:05:06 differs by one second and passes.
        Assert.InRange((left - shown).TotalSeconds, -2.0, 2.0);
    }

    static SpinMenuListener OpenSpinMenu()
    {
        M.Zui.OpenMenu(M.SpinMenu);
        // One frame lets the menu's per-frame code refresh its timer and buttons before the caller
        // inspects them.
        StandIn.Frame();
        return M.Spin;
    }

    [Fact]
    public void TwoDPlayerSelectionMovesTheCameraOrSwapsPlayersAndOkSelectsOrBuys()
    {
        // Player 2 is owned and selected before the scene loads, so the selection screen starts on
        // it.
        GameConstants.UnlockItem(GameConstants.playerString + 2);
        GameConstants.SetSelectedPlayer(2);

        // Enable/disable: the saved player shown, one at a time; reopening replaces the players.
        LoadScene(0);
        PlayerSelectionListener ps = M.PlayerSelection;
        // Both modes are set before OpenMenu, since the menu builds its players when it opens.
        ps.canvasDimension = PlayerSelectionListener.CanvasDimension.Two_D;
        ps.selectionProcess = PlayerSelectionListener.SelectionProcess.EnableDisable;
        M.Zui.OpenMenu(M.PlayerMenu);
        // Only index 2, the saved player, is shown; NextPlayer then wraps from the last player
        // back to index 0.
        Assert.Equal(new[] { false, false, true }, ps.players.Select(p => p.activeSelf));
        ps.NextPlayer();
        Assert.Equal(new[] { true, false, false }, ps.players.Select(p => p.activeSelf));
        M.Zui.Back();
        M.Zui.OpenMenu(M.PlayerMenu);
        StandIn.Frame();
        // The players and the camera target.
        Assert.Equal(ps.players.Length + 1, ps.playersContainer.transform.childCount);

        // Camera move: the camera glides between players standing in a row.
        LoadScene(0);
        ps = M.PlayerSelection;
        ps.canvasDimension = PlayerSelectionListener.CanvasDimension.Two_D;
        ps.selectionProcess = PlayerSelectionListener.SelectionProcess.MoveCamera;
        M.Zui.OpenMenu(M.PlayerMenu);
        // In this mode one player is built for each prefab in PrefabsContainer, each given the
        // menu animator controller.
        Assert.Equal(PrefabsContainer.instance.Players.Length, ps.players.Length);
        Assert.All(ps.players, p => Assert.Equal("Menu_AnimController", p.GetComponent<Animator>().runtimeAnimatorController.name));
        Transform camera = ps.playerSelectionCamera.transform;
        Vector3 start = camera.position;
        StandIn.Run(2f);
        // Only x follows the player; the camera keeps its starting height and depth, and two
        // seconds of gliding brings it within 0.02 units.
        Assert.InRange(Vector3.Distance(camera.position, new Vector3(ps.players[2].transform.position.x, start.y, start.z)), 0f, 0.02f);

        // Previous: the camera glides in front of player 1, which is locked; OK tries to buy it.
        ps.PreviousPlayer();
        StandIn.Run(2f);
        Assert.InRange(Vector3.Distance(camera.position, new Vector3(ps.players[1].transform.position.x, start.y, start.z)), 0f, 0.02f);
        Assert.True(ps.onLockedObjects.activeSelf);
        Assert.Same(ps.lockedSprite, ps.buyButton.sprite);
        ps.OKButton();
        // Player 1 is locked and the coins fall short, so OK opens the alert instead of buying.
        Assert.Equal("You dont have enough coins", M.Zui.CurActivePopup.info.text);
        // With the coins, OK buys it and shows it owned.
        M.Popup.OkButton();
        // The coins are set to exactly player 1's price, enough for OK to buy it.
        GameConstants.SetCoins(GameConstants.playerPrice[1], false);
        ps.OKButton();
        Assert.True(ps.onUnlockedObjects.activeSelf && !ps.onLockedObjects.activeSelf);

        // Next goes on to the owned player 2; OK selects it and goes back.
        ps.NextPlayer();
        StandIn.Run(2f);
        Assert.InRange(Vector3.Distance(camera.position, new Vector3(ps.players[2].transform.position.x, start.y, start.z)), 0f, 0.02f);
        Assert.True(ps.onUnlockedObjects.activeSelf);
        ps.OKButton();
        Assert.Equal(2, GameConstants.GetSelectedPlayer());
        // OK on an owned player saves it as selected and returns to the main menu.
        Assert.Same(M.MainMenu, M.Zui.CurActiveMenu);
    }

    [Fact]
    public void PrizeWheelTurnsStopsUnderThePointerAndCollectPaysThePrize()
    {
        LoadScene(0);
        Click(M.Main.spinUnlockedButton);
        StandIn.Frame();
        SpinMenuListener spin = M.Spin;
        Assert.Same(M.SpinMenu, M.Zui.CurActiveMenu);
        // Snapshots taken before the spin; the prize is later checked as a difference from them.
        int coins = GameConstants.GetCoins(), punches = GameConstants.GetGoldenPunches(), spins = GameConstants.GetSpins();

        Click(spin.spinButton);
        // The stored spin is spent as soon as the wheel starts, and Back stays hidden while it
        // turns.
        Assert.Equal(spins - 1, GameConstants.GetSpins());
        Assert.False(spin.backButton.activeSelf);

        // The wheel turns, then slows to a stop and stays there.
        float[] angles = Enumerable.Range(0, 60).Select(i => { StandIn.Frame(); return spin.spinner.transform.eulerAngles.z; }).ToArray();
        // Sixty frames with more than fifty distinct angles means the wheel moved on nearly every
        // frame.
        Assert.True(angles.Distinct().Count() > 50, "the wheel did not turn");
        StandIn.Run(8f);
        float stop = spin.spinner.transform.eulerAngles.z;
        StandIn.Run(1f);
        // The angle read after eight seconds must not change during one more second, which shows
        // the wheel has stopped.
        Assert.Equal(stop, spin.spinner.transform.eulerAngles.z);

        // The prize shown is the slot under the pointer.
        Vector3 pointer = spin.spinPointerController.transform.position;
        // The slot nearest the pointer is taken as the prize; every child of the spinner must
        // carry a SpinRewardContainer or this throws.
        SpinReward prize = Enumerable.Range(0, spin.spinner.transform.childCount)
            .Select(i => spin.spinner.transform.GetChild(i).GetComponent<SpinRewardContainer>())
            .OrderBy(s => Vector3.Distance(s.transform.position, pointer)).First().reward;
        Assert.True(spin.collectButton.activeSelf);
        Assert.Equal(prize.quantity.ToString(), spin.collectQuantityTxt.text);
        Assert.Same(prize.reward == SpinReward.RewardType.Coin ? spin.coinSprite : spin.goldenPunchSprite, spin.collectThingImg.sprite);

        // Collect: icons fly to the header, the prize is saved and shown there.
        Click(spin.collectButton);
        CoinCollectFx fx = M.Header.GetComponent<CoinCollectFx>();
        StandIn.Frame();
        Assert.True(fx.CoinFX.activeSelf || fx.punchFX.activeSelf, "no flying icons");
        // Thirty seconds lets the flying icons land and the header finish updating before the
        // totals are read.
        StandIn.Run(30f);
        bool coin = prize.reward == SpinReward.RewardType.Coin;
        // Only one total grows: coins for a Coin prize, golden punches for any other reward type.
        Assert.Equal(coins + (coin ? prize.quantity : 0), GameConstants.GetCoins());
        Assert.Equal(punches + (coin ? 0 : prize.quantity), GameConstants.GetGoldenPunches());
        Assert.Equal(GameConstants.GetCoins().ToString(), M.Header.coinsText.text);
        Assert.Equal(GameConstants.GetGoldenPunches().ToString(), M.Header.goldenPunchesTxt.text);
        Assert.True(spin.backButton.activeSelf);
        Assert.True(spin.bonusSpinButton.activeSelf);

        // With a spin still stored after the one spent, Collect brings the spin button back.
        GameConstants.SetSpin(2);
        M.Zui.OpenMenu(M.MainMenu);
        OpenSpinMenu();
        Click(spin.spinButton);
        StandIn.Run(9f);
        Click(spin.collectButton);
        // Waits up to sixty seconds for the collect animation to hand back the Back button.
        RunUntil(() => spin.backButton.activeSelf, 60f);
        Assert.True(spin.backButton.activeSelf);
        Assert.True(spin.spinButton.activeSelf);
        Assert.False(spin.bonusSpinButton.activeSelf);
    }

    [Fact]
    public void SaleCountsDownFromFirstStartUnlocksItsPlayersAndSavesANewEnd()
    {
        LoadScene(0);
        M.Zui.OpenMenu(M.SaleMenu);
        StandIn.Frame();
        // On a first start the sale shows four hours left.
        AssertCountdown(TimeSpan.FromHours(4), M.Sale.remainingTimeTxt.text);

        Assert.DoesNotContain(M.Sale.playersToSale, p => GameConstants.isItemUnlocked(GameConstants.playerString + p));
        M.Sale.UnlockAllThese();
        Assert.All(M.Sale.playersToSale, p => Assert.True(GameConstants.isItemUnlocked(GameConstants.playerString + p)));

        M.Sale.SaveNextTime();
        // SaveNextTime stores an end two hours ahead; the narrow range allows for the moments that
        // pass before the check.
        Assert.InRange(HoursUntil(PlayerPrefs.GetString(GameConstants.saleTimeString)), 1.998, 2.001);
        M.Sale.ShowTime();
        // ShowTime rewrites the text from the newly saved end.
        AssertCountdown(TimeSpan.FromHours(2), M.Sale.remainingTimeTxt.text);
    }

    [Fact]
    public void SettingsToggleSaveAndShowAndRateUsAndMoreGamesWork()
    {
        LoadScene(0);
        M.Zui.OpenMenu(M.SettingsMenu);
        SettingListener s = M.Settings;
        Assert.Same(s.soundEnabled, s.soundImage.sprite);
        Assert.Same(s.musicEnabled, s.musicImage.sprite);
        Assert.Same(s.vibrationEnabled, s.vibrationImage.sprite);
        AudioSource music = Source("MainMenu");
        Assert.True(music.isPlaying);

        // The method names are used as they stand; each call flips the saved flag, the sprite and
        // the MainMenu source's playback.
        s.ChangeMusicStatuc();
        Assert.False(GameConstants.isMusicEnabled());
        Assert.False(music.isPlaying);
        Assert.Same(s.musicDisabled, s.musicImage.sprite);
        s.ChangeMusicStatuc();
        Assert.True(music.isPlaying);

        s.ChangeSoundStatuc();
        Assert.False(GameConstants.isSoundEnabled());
        Assert.Same(s.soundDisabled, s.soundImage.sprite);
        s.ChangeVibrationStatuc();
        Assert.False(GameConstants.isVibrationEnabled());
        // Turning vibration off writes no vibrate line, and turning it back on writes a 55 ms one.
        Assert.DoesNotContain("[vibrate]", Printed);
        s.ChangeVibrationStatuc();
        Assert.True(GameConstants.isVibrationEnabled());
        Assert.Contains("[vibrate] 55 ms", Printed);

        // Shown again from what was saved.
        M.Zui.Back();
        M.Zui.OpenMenu(M.SettingsMenu);
        // Reopening rebuilds the sprites from the saved flags: sound stays off, while music,
        // toggled twice, is on.
        Assert.Same(s.soundDisabled, s.soundImage.sprite);
        Assert.Same(s.musicEnabled, s.musicImage.sprite);

        s.RateUs();
        Assert.Equal("Rate us", M.Zui.CurActivePopup.title.text);
        M.Popup.OkButton();
        // The URL is only logged through Printed, so the test checks the store prefix rather than
        // opening anything.
        Assert.Contains("[Application.OpenURL] https://play.google.com/store/apps/", Printed);

        s.MoreGames();
        // Without the no-ads item, More games plays a video at the video placement.
        Assert.Contains("[ads] video " + AdConstants.videoPlacement, Printed);
    }

    [Fact]
    public void HeaderLerpsCoinsToTheNewTotalAndShowsGoldenPunches()
    {
        // A returning player with 250 coins and 2 golden punches.
        PlayerPrefs.SetInt(GameConstants.gameStartedString, 5);
        PlayerPrefs.SetInt(GameConstants.coinsString, 250);
        PlayerPrefs.SetInt(GameConstants.goldenPunchString, 2);
        LoadScene(0, 0.5f);
        HeaderMenuListener header = M.Header;
        // Shortly after load the header is between its start and 250, showing the count still
        // rising.
        Assert.InRange(int.Parse(header.coinsText.text), 1, 249);
        StandIn.Run(2f);
        Assert.Equal("250", header.coinsText.text);
        Assert.Equal("2", header.goldenPunchesTxt.text);

        // Buying player 1 lerps the coins down to what is left.
        M.Zui.OpenMenu(M.PlayerMenu);
        // The player's card, the buy button's parent, is clicked first and then its buy button.
        Click(M.PlayerSelection.buyButtons[1].transform.parent.gameObject);
        Click(M.PlayerSelection.buyButtons[1]);
        int left = 250 - GameConstants.playerPrice[1];
        // The saved total drops at once, while the header text follows over time.
        Assert.Equal(left, GameConstants.GetCoins());
        StandIn.Run(0.5f);
        // Half a second in, the text lies strictly between the old and new totals.
        Assert.InRange(int.Parse(header.coinsText.text), left + 1, 249);
        StandIn.Run(2f);
        Assert.Equal(left.ToString(), header.coinsText.text);
    }

    [Fact]
    public void PopupShowsRateUsPartsOnlyForRateUsAndTellsListenersOkAndCancel()
    {
        LoadScene(0);
        M.Zui.OpenMenu(M.SettingsMenu);
        M.Settings.RateUs();
        GameObject popup = M.Popup.gameObject;
        Assert.True(popup.activeSelf);
        // The rate-us parts are shown for the Rate us popup.
        Assert.True(M.Popup.rateUsComponents.activeSelf);

        // Cancel closes it, and Rate us stops listening.
        M.Popup.CancelButton();
        Assert.False(popup.activeSelf);
        Assert.DoesNotContain("[Application.OpenURL]", Printed);

        // Rate us again: OK opens the address once, and nothing stays listening after it.
        M.Settings.RateUs();
        M.Popup.OkButton();
        // Counts log lines that begin with the URL prefix, so repeated openings would raise the
        // count.
        Func<int> opened = () => Printed.Split('\n').Count(l => l.StartsWith("[Application.OpenURL]"));
        Assert.Equal(1, opened());

        // A plain alert hides the rate-us parts, and its OK opens nothing.
        M.Zui.OpenMenu(M.LevelMenu);
        M.LevelSelection.PlaySurvivalMode();
        Assert.True(popup.activeSelf);
        Assert.False(M.Popup.rateUsComponents.activeSelf);
        M.Popup.OkButton();
        // The count stays at one after a plain alert's OK, showing that the earlier Rate us OK
        // left no listener behind.
        Assert.Equal(1, opened());
    }

    [Fact]
    public void SoundsPlayByNameOneMusicAtATimeSilencedBySettingsAndMutedWhilePaused()
    {
        Scenes.LevelScene level = OpenLevel(1);
        StandIn.Run(2f);
        Assert.True(Source("Gameplay").isPlaying);
        Assert.False(Source("MainMenu").isPlaying);
        Assert.True(Source("Traffic").isPlaying);
        Assert.True(Source("RotatingPunch").isPlaying);

        // Pause: the rotating punch stops and the street's own source is muted until resumed.
        AudioSource street = GameObject.Find("StreetNoise").GetComponent<AudioSource>();
        Assert.True(street.isPlaying);
        Click(level.Hud.pauseButton);
        Assert.False(Source("RotatingPunch").isPlaying);
        Assert.True(street.mute);
        // The HUD menu is reopened before Resume, the same order the pause menu follows.
        level.Zui.OpenMenu(level.HudMenu);
        level.Pause.Resume();
        Assert.False(street.mute);
        Assert.True(Source("RotatingPunch").isPlaying);

        // Home: the level's sounds stop and the menu music takes over; Settings stops them too.
        Click(level.Hud.pauseButton);
        level.Pause.Home();
        StandIn.Run(2f);
        Assert.Equal(0, ActiveScene);
        Assert.True(Source("MainMenu").isPlaying);
        Assert.False(Source("Gameplay").isPlaying || Source("Traffic").isPlaying);
        level = OpenLevel(1);
        Click(level.Hud.pauseButton);
        // Settings from the pause menu also loads the menu scene and stops the level's sounds.
        level.Pause.Settings();
        StandIn.Run(1f);
        Assert.Equal(0, ActiveScene);
        Assert.False(Source("Gameplay").isPlaying || Source("Traffic").isPlaying);

        // Sound off in the settings: the level's sounds stay silent, its music still plays.
        M.Zui.OpenMenu(M.SettingsMenu);
        M.Settings.ChangeSoundStatuc();
        OpenLevel(1);
        StandIn.Run(2f);
        // Gameplay belongs to the music category, so turning off sound leaves it playing.
        Assert.True(Source("Gameplay").isPlaying);
        Assert.False(Source("Traffic").isPlaying);
        Assert.False(Source("RotatingPunch").isPlaying);
        Assert.False(GameObject.Find("StreetNoise").GetComponent<AudioSource>().isPlaying);
    }

    // Rule: a sound without a clip is skipped and one without sources of its own stops nothing,
    // while the sounds listed after them still play and stop.
    [Fact]
    public void SoundsWithoutAClipOrSourcesLeaveTheOthersWorking()
    {
        LoadScene(0);
        // Builds a looping sound; the two flags choose whether it gets a clip and whether the
        // manager generates sources for it.
        Func<string, Sound.SoundCategories, bool, bool, Sound> sound = (name, category, clip, sources) => new Sound
        {
            soundName = name,
            soundCategories = category,
            shouldGenerateSource = sources,
            sounds = new[] { new Sound.soundSpec { clip = clip ? new AudioClip { name = name } : null, loop = true } },
        };
        GameObject go = new GameObject("OtherSounds");
        // The object stays inactive until mySounds is assigned, since Unity runs Awake and
        // OnEnable only once the object is active; the static instance is cleared just before
        // that.
        go.SetActive(false);
        AudioManager manager = go.AddComponent<AudioManager>();
        manager.mySounds = new[]
        {
            sound("NoClip", Sound.SoundCategories.Sound, false, true), sound("Theme", Sound.SoundCategories.Music, true, false),
            sound("Hum", Sound.SoundCategories.Sound, true, false), sound("Beep", Sound.SoundCategories.Sound, true, true),
        };
        AudioManager.instance = null;
        go.SetActive(true);

        manager.PlaySound("Beep");
        // Beep is last in the list, after the clipless NoClip and the sourceless Theme and Hum.
        AudioSource beep = manager.mySounds[3].source[0];
        Assert.True(beep.isPlaying);
        manager.PauseSound("Hum");
        // Pausing the sourceless Hum and stopping the music, including the sourceless Theme, must
        // leave Beep playing.
        manager.StopAllMusic();
        Assert.True(beep.isPlaying);
        manager.StopAllLoopSounds();
        // Beep loops, so stopping all loop sounds ends it.
        Assert.False(beep.isPlaying);
    }

    [Fact]
    public void EachSpinSpentWaitsOneHourLongerForTheRefill()
    {
        LoadScene(0);
        // Three stored spins; each one spent sets the refill time one hour further than the one
        // before: 1, 2, then 3 hours.
        GameConstants.SetSpin(3);
        for (int hours = 1; hours <= 3; hours++)
        {
            SpinMenuListener spin = OpenSpinMenu();
            Click(spin.spinButton);
            // The 0.001-hour band is about 3.6 seconds.
            Assert.InRange(HoursUntil(GameConstants.GetSpinTime()), hours - 0.001, hours + 0.001);
            StandIn.Run(8f);
            Click(spin.collectButton);
            // Twenty-five seconds lets the collect animation finish so Back is shown again.
            StandIn.Run(25f);
            Click(spin.backButton);
            Assert.Same(M.MainMenu, M.Zui.CurActiveMenu);
        }
        Assert.Equal(0, GameConstants.GetSpins());
    }

    [Fact]
    public void CountdownsShowTimeLeftAndAtZeroShowZerosAndGrantASpin()
    {
        LoadScene(0);
        GameConstants.SetSpin(0);
        TimeSpan left = new TimeSpan(2, 5, 7);
        GameConstants.SaveSpintime(DateTime.Now + left);
        SpinMenuListener spin = OpenSpinMenu();
        Assert.True(spin.spinTimerButton.activeSelf);
        Assert.True(spin.bonusSpinButton.activeSelf);
        Assert.False(spin.spinButton.activeSelf);
        AssertCountdown(left, spin.spinTimerText.text);

        // A day or more away, the days count: no spin yet, the hours go past 23.
        left = new TimeSpan(1, 0, 5, 7);
        GameConstants.SaveSpintime(DateTime.Now + left);
        StandIn.Frame();
        // One day and 0:05:07 is expected as the text "24:05:07".
        AssertCountdown(left, spin.spinTimerText.text);
        GameConstants.SaveSpintime(DateTime.Now.AddDays(1).AddSeconds(1));
        StandIn.Frame();
        // A refill a day and a second away grants no spin.
        Assert.Equal(0, GameConstants.GetSpins());

        // The refill time passes: zeros, one spin, the spin button back.
        GameConstants.SaveSpintime(DateTime.Now.AddSeconds(-5));
        StandIn.Frame();
        Assert.Equal("00:00:00", spin.spinTimerText.text);
        // Once the saved time has passed, the timer shows zeros and one spin is granted, with the
        // buttons switched back.
        Assert.Equal(1, GameConstants.GetSpins());
        Assert.True(spin.spinButton.activeSelf);
        Assert.False(spin.bonusSpinButton.activeSelf);
        Assert.False(spin.spinTimerButton.activeSelf);

        // A sale that has ended shows zeros.
        GameConstants.SaveSaletime(DateTime.Now.AddMinutes(-30));
        M.Zui.OpenMenu(M.SaleMenu);
        StandIn.Frame();
        // An end thirty minutes past shows zeros, not a negative time.
        Assert.Equal("00:00:00", M.Sale.remainingTimeTxt.text);
    }

    [Fact]
    public void OnlyAFinishedRewardedVideoGivesTheBonusSpin()
    {
        LoadScene(0);
        GameConstants.SetSpin(0);
        SpinMenuListener spin = OpenSpinMenu();
        foreach (ShowResult result in new[] { ShowResult.Failed, ShowResult.Skipped })
        {
            StandIn.AdResult = result;
            Click(spin.bonusSpinButton);
            Assert.True(M.Popup.gameObject.activeSelf);
            Assert.Equal("Sorry. Try againg later", M.Zui.CurActivePopup.info.text);
            // Failed and Skipped results show the apology popup and grant nothing; its text is
            // matched as written.
            Assert.Equal(0, GameConstants.GetSpins());
            M.Popup.OkButton();
        }

        StandIn.AdResult = ShowResult.Finished;
        Click(spin.bonusSpinButton);
        // Only a Finished video leaves no popup and grants exactly one spin.
        Assert.False(M.Popup.gameObject.activeSelf);
        Assert.Equal(1, GameConstants.GetSpins());
        Assert.True(spin.spinButton.activeSelf);
        Assert.False(spin.bonusSpinButton.activeSelf);
    }

    [Fact]
    public void UnpaidStoreGrantsNothing()
    {
        LoadScene(0);
        int punches = GameConstants.GetGoldenPunches();
        M.Zui.OpenMenu(M.SettingsMenu);
        // StorePays is not set in this test, so both purchase calls reach the store, logging
        // "[store]", and grant nothing.
        M.Settings.RemoveAds();
        M.Settings.RestorePurchases();
        StandIn.Run(2f);

        Assert.Contains("[store]", Printed);
        Assert.False(GameConstants.isItemUnlocked(AdConstants.noAdsString));
        M.Settings.MoreGames();
        // With no-ads still locked, videos keep playing.
        Assert.Contains("[ads] video " + AdConstants.videoPlacement, Printed);
    }

    [Fact]
    public void PaidStoreGrantsThePunchesAndNoAds()
    {
        // The shop opens from the HUD's plus, pausing the level; Back resumes it.
        Scenes.LevelScene l = OpenLevel(1);
        StandIn.StorePays = true;
        int punches = GameConstants.GetGoldenPunches();
        Click(l.PunchPlusButton.gameObject);
        Assert.Same(l.GoldenPunchMenu, l.Zui.CurActiveMenu);
        // Opening the golden punch shop from the HUD plus sets timeScale to 0.
        Assert.Equal(0f, Time.timeScale);
        l.GoldenPunchShop.BuyGoldenPunch();
        // A paid purchase adds punchesToGet to the saved golden punches and shows the new total in
        // the header, with the punch icons flying.
        int bought = punches + l.GoldenPunchShop.punchesToGet;
        Assert.Equal(bought, GameConstants.GetGoldenPunches());
        Assert.Equal(bought.ToString(), l.Header.goldenPunchesTxt.text);
        Assert.True(l.Header.GetComponent<CoinCollectFx>().punchFX.activeSelf);
        l.Zui.Back();
        Assert.Same(l.HudMenu, l.Zui.CurActiveMenu);
        // Back returns to the HUD and restores timeScale to 1.
        Assert.Equal(1f, Time.timeScale);

        LoadScene(0);
        M.Zui.OpenMenu(M.SettingsMenu);
        M.Settings.RemoveAds();
        Assert.True(GameConstants.isItemUnlocked(AdConstants.noAdsString));
        M.Settings.MoreGames();
        // With no-ads owned, More games plays no video.
        Assert.DoesNotContain("[ads] video " + AdConstants.videoPlacement, Printed);

        // Restore hands the no-ads back after the saved flag is lost.
        GameConstants.LockItem(AdConstants.noAdsString);
        M.Settings.RestorePurchases();
        Assert.True(GameConstants.isItemUnlocked(AdConstants.noAdsString));
    }
}
