/*
 * Drives the menu scene through its buttons and listeners, then checks which scene loaded, what
 * GameConstants holds and which UI objects show. A test saves progress such as unlock keys, stars,
 * coins or spin time through GameConstants, then loads scene 0. It then taps buttons by invoking
 * their onClick, and advances time with StandIn.Run or StandIn.Frame so that menu moves and scene
 * loads finish before anything is asserted. The helpers below find children by name, unlock a
 * range of level keys, open the level selection and tap a level button by its 1-based number. Most
 * tests end by checking that nothing printed carries the "[error]" marker.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu scene's jobs (jobs.md 2-8, 10) and the level-unlock rules they rest on.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Depth-first, pre-order search: child i and its whole subtree are checked before child i+1,
    /// so a deep match under an early child wins over a direct child further on. Returns null when
    /// no descendant has the name.
    /// </summary>
    static Transform Child(Transform parent, string name)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            Transform c = parent.GetChild(i);
            if (c.name == name) return c;
            Transform deeper = Child(c, name);
            if (deeper != null) return deeper;
        }
        return null;
    }

    /// <summary>
    /// A missing name makes Child return null, so the GetComponent call throws instead of tapping
    /// nothing. Invoking onClick runs the listeners directly, whether or not the button is
    /// interactable.
    /// </summary>
    static void Tap(Component parent, string name) { Child(parent.transform, name).GetComponent<Button>().onClick.Invoke(); }

    /// <summary>
    /// Inclusive range: UnlockLevels(2) writes the three keys levelString+0, +1 and +2, which the
    /// tests below read as levels 1 to 3 being open.
    /// </summary>
    static void UnlockLevels(int lastKey)
    {
        for (int i = 0; i <= lastKey; i++) GameConstants.UnlockItem(GameConstants.levelString + i);
    }

    static LevelSelectionListener OpenLevelSelection()
    {
        // The second of run time lets the menu switch finish before the level selection is read.
        Scenes.Menu.Zui.OpenMenu(Scenes.Menu.LevelMenu);
        StandIn.Run(1f);
        return Scenes.Menu.LevelSelection;
    }

    static void TapLevelButton(int level)
    {
        // Level numbers are 1-based, so TapLevelButton(5) clicks levels[4]. The 1.5 s wait covers
        // the scene load that the click starts.
        Scenes.Menu.LevelSelection.levels[level - 1].GetComponent<LevelData>().levelBG.GetComponent<Button>().onClick.Invoke();
        StandIn.Run(1.5f);
    }

    /// <summary>
    /// The tutorial is the last scene in the build. With N scenes it sits at N-1, which leaves
    /// build indexes 1 to N-2 for levels.
    /// </summary>
    static int Tutorial { get { return SceneManager.sceneCountInBuildSettings - 1; } }

    /// <summary>
    /// Counts by each image's own activeSelf, so a star inside a hidden parent still counts as
    /// shown.
    /// </summary>
    static int Shown(Image[] images) { return images.Count(i => i.gameObject.activeSelf); }

    /// <summary>
    /// Scans all output printed so far, not just output since the last check.
    /// </summary>
    void NoErrors() { Assert.DoesNotContain("[error]", Printed); }

    // Job 2
    [Fact]
    public void MainMenuShowsChosenPlayerSpinCountdownMusicAndReopensRequestedMenu()
    {
        // The settings are saved between two loads, so the second load of the main menu starts
        // with them.
        LoadScene(0);
        GameConstants.SetSpin(0);
        // About 26 hours ahead. A moment passes before the menu draws, so just under 26 hours
        // remain and the timer reads 25:59:xx, with hours counted past 24 instead of rolling into
        // days.
        GameConstants.SaveSpintime(DateTime.Now.AddHours(26));
        GameConstants.SetSelectedPlayer(2);
        LoadScene(0);
        MainMenuListener main = Scenes.Menu.Main;

        // Player 2 was chosen, so only the third menu player is active.
        Assert.Equal(new[] { false, false, true }, main.menuPlayers.Select(p => p.activeSelf));
        Assert.True(main.spinLockedButton.activeSelf);
        Assert.False(main.spinUnlockedButton.activeSelf);
        // A day and more left counts in whole hours.
        Assert.StartsWith("25:59:", main.spinTimerText.text);
        // Finds the sound entry named "MainMenu" and checks that its first audio source is
        // playing.
        Assert.True(AudioManager.instance.mySounds.First(s => s.soundName == "MainMenu").source[0].isPlaying);

        // The chosen player is still there after the main menu hides and shows again.
        Scenes.Menu.Zui.OpenMenu(Scenes.Menu.SettingsMenu);
        StandIn.Run(1f);
        Scenes.Menu.Zui.Back();
        StandIn.Run(1f);
        // The Unity bool test on the first operand fails on a destroyed object before activeSelf
        // is read.
        Assert.True(main.menuPlayers[2] && main.menuPlayers[2].activeSelf);

        // Back from a level screen that asked for the level selection.
        GameConstants.selectedMenu = GameConstants.MENU.LEVELMENU;
        LoadScene(0);
        Assert.Same(Scenes.Menu.LevelMenu, Scenes.Menu.Zui.CurActiveMenu);
        Assert.True(Scenes.Menu.LevelMenu.gameObject.activeSelf);
        Assert.Equal(GameConstants.MENU.MAINMENU, GameConstants.selectedMenu);

        // A day and under a second away is not yet passed.
        GameConstants.SaveSpintime(DateTime.Now.AddDays(1).AddSeconds(1));
        LoadScene(0);
        Assert.Equal(0, GameConstants.GetSpins());

        // Once the spin time has passed, a spin is added and the spin button unlocks.
        GameConstants.SaveSpintime(DateTime.Now.AddSeconds(-5));
        LoadScene(0);
        Assert.Equal(1, GameConstants.GetSpins());
        Assert.True(Scenes.Menu.Main.spinUnlockedButton.activeSelf);
        Assert.False(Scenes.Menu.Main.spinLockedButton.activeSelf);
        Assert.Same(Scenes.Menu.MainMenu, Scenes.Menu.Zui.CurActiveMenu);
        NoErrors();
    }

    // Job 3
    [Fact]
    public void PlayOpensTheTutorialFirstThenTheLastUnlockedLevel()
    {
        // No tutorial key is saved yet, so this first Play goes to the tutorial scene and saves
        // the tutorial key.
        LoadScene(0);
        Tap(Scenes.Menu.Main, "Play");
        StandIn.Run(1.5f);
        Assert.Equal(Tutorial, ActiveScene);
        Assert.Equal(GameConstants.GAMEMODE.TUTORIAL, GameConstants.gameMode);
        Assert.True(GameConstants.isItemUnlocked(GameConstants.tutorialString));

        // With the tutorial key now saved and no level keys, Play opens build index 1 in default
        // mode.
        LoadScene(0);
        Tap(Scenes.Menu.Main, "Play");
        StandIn.Run(1.5f);
        Assert.Equal(1, ActiveScene);
        Assert.Equal(1, GameConstants.currentLevel);
        Assert.Equal(GameConstants.GAMEMODE.DEFAULT, GameConstants.gameMode);
        NoErrors();
    }

    // Job 4
    [Fact]
    public void SurvivalFromMainMenuOpensAnUnlockedLevelWithThreePunches()
    {
        // The tutorial key keeps the tutorial from taking over. Keys 0 to 4 open levels 1 to 5.
        // The 7 saved survival punches show that entering survival resets them to 3.
        GameConstants.UnlockItem(GameConstants.tutorialString);
        UnlockLevels(4);
        GameConstants.SaveSurvivalPunches(7);
        LoadScene(0);
        Tap(Scenes.Menu.Main, "Survival");
        StandIn.Run(2f);

        // Survival picks a level at random, but only among the open ones, here build indexes 1 to
        // 5.
        Assert.InRange(ActiveScene, 1, 5);
        Assert.Equal(ActiveScene, GameConstants.currentLevel);
        Assert.Equal(GameConstants.LEVELMODE.SURVIVAL, GameConstants.levelMode);
        Assert.Equal(3, GameConstants.GetSurvivalPunches());
        Assert.Equal(3, Scenes.Level.Hud.totalPunches);
        // The HUD's remaining-enemies text must match the enemies in the level that was loaded.
        Assert.Equal(Scenes.Level.Enemies.Length.ToString(), Scenes.Level.Hud.txtEnemiesRemaining.text);
        NoErrors();
    }

    // Rule: with one level unlocked, every survival pick keeps to it; a level button afterwards opens
    // a normal level.
    [Fact]
    public void SurvivalWithOneLevelReplaysItAndALevelButtonThenOpensANormalLevel()
    {
        // With no level key saved, level 1 is the only open level.
        GameConstants.UnlockItem(GameConstants.tutorialString);
        LoadScene(0);
        Tap(Scenes.Menu.Main, "Survival");
        StandIn.Run(2f);
        Assert.Equal(1, ActiveScene);
        // Each way onward from a survival level (restart from the failed menu, restart from the
        // complete menu, next level from the HUD) must land on level 1 again.
        foreach (Action pick in new Action[] { () => Scenes.Level.Failed.RestartLevel(), () => Scenes.Level.Complete.RestartLevel(), () => Scenes.Level.Hud.NextLevel() })
        {
            pick();
            StandIn.Run(2f);
            Assert.Equal(1, ActiveScene);
        }
        LoadScene(0);
        Tap(Scenes.Menu.Main, "Survival");
        StandIn.Run(2f);
        Assert.Equal(1, ActiveScene);

        // Entering through a level button afterwards must drop survival: default mode, punches
        // from punchesByMode for level 1's difficulty, and no survival background.
        LoadScene(0);
        OpenLevelSelection();
        TapLevelButton(1);
        Assert.Equal(GameConstants.LEVELMODE.DEFAULT, GameConstants.levelMode);
        Assert.Equal(GameConstants.punchesByMode[GameConstants.difficulties_Level[1]], Scenes.Level.Hud.totalPunches);
        Assert.False(Scenes.Level.Hud.survivalLevelBG.activeSelf);
    }

    // Job 5
    [Fact]
    public void LevelSelectionShowsLocksStarsLatestLevelAndSurvivalLock()
    {
        LoadScene(0);
        // Keys 0 to 2 open levels 1 to 3. Stars are saved by 0-based level index, so level 1 gets
        // 3 stars and level 2 gets 1.
        UnlockLevels(2);
        GameConstants.SaveStars(0, 3);
        GameConstants.SaveStars(1, 1);
        LevelSelectionListener ls = OpenLevelSelection();

        LevelData[] data = ls.levels.Select(l => l.GetComponent<LevelData>()).ToArray();
        // Buttons at 0-based index 3 and up, that is level 4 onwards, show the lock. Index 0 to 2
        // do not.
        Assert.Equal(Enumerable.Range(0, data.Length).Select(i => i > 2), data.Select(d => d.levelLockedBG.gameObject.activeSelf));
        // An open level always shows three star slots split between filled and empty: 3+0, 1+2,
        // and 0+3 for level 3, which has no stars. A locked level shows none.
        Assert.Equal((3, 0), (Shown(data[0].levelStars), Shown(data[0].levelEmptyStars)));
        Assert.Equal((1, 2), (Shown(data[1].levelStars), Shown(data[1].levelEmptyStars)));
        Assert.Equal((0, 3), (Shown(data[2].levelStars), Shown(data[2].levelEmptyStars)));
        Assert.Equal((0, 0), (Shown(data[3].levelStars), Shown(data[3].levelEmptyStars)));
        // Only level 3, the highest open level, carries the selected sprite.
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, data.Length).Where(i => data[i].levelBG.sprite == ls.selectedSprite));
        // Scrolled so the latest level sits at the snap offset in the view.
        Assert.Equal(ls.offset, ls.scrollRect.transform.InverseTransformPoint(ls.levels[2].transform.position).y, 3);
        // With keys only up to 2, survival stays locked.
        Assert.True(ls.survivalLockButton.activeSelf);
        NoErrors();
    }

    // Job 6
    [Fact]
    public void LevelButtonOpensItsLevelWithItsDifficulty()
    {
        GameConstants.UnlockItem(GameConstants.tutorialString);
        // Keys 0 to 9 open levels 1 to 10, so level 5 can be picked.
        UnlockLevels(9);
        LoadScene(0);
        OpenLevelSelection();
        TapLevelButton(5);

        Assert.Equal(5, ActiveScene);
        Assert.Equal(5, GameConstants.currentLevel);
        // The level's difficulty is difficulties_Level[5] cast to the LevelDifficulty enum.
        Assert.Equal((GameConstants.LevelDifficulty)GameConstants.difficulties_Level[5], GameConstants.levelDifficulty);
        // One more frame lets the HUD write the enemy count after the level starts.
        StandIn.Frame();
        Assert.Equal(Scenes.Level.Enemies.Length.ToString(), Scenes.Level.Hud.txtEnemiesRemaining.text);
        NoErrors();
    }

    // Job 7
    [Fact]
    public void LevelButtonGeneratorBuildsEachLayoutAddsAndDeletesAndClearsPrefs()
    {
        LoadScene(0);
        LevelSelectionListener ls = Scenes.Menu.LevelSelection;
        // Each entry gives a layout, the buttons it must build and a map from 0-based index to the
        // levelsData entry whose sprite the button uses. Default builds one button per data entry.
        // PairOfEachThree changes sprite every three buttons and repeats after nine: 0-2→0, 3-5→1,
        // 6-8→2, 9→0. GroupOfThree cycles 0,1,2. SimpleAll always uses entry 0.
        var layouts = new (LevelSelectionListener.LevelLayout layout, int count, Func<int, int> style)[]
        {
            (LevelSelectionListener.LevelLayout.Default, ls.levelsData.Length, i => i),
            (LevelSelectionListener.LevelLayout.PairOfEachThree, ls.totalLevels, i => i / 3 % 3),
            (LevelSelectionListener.LevelLayout.GroupOfThree, ls.totalLevels, i => i % 3),
            (LevelSelectionListener.LevelLayout.SimpleAll, ls.totalLevels, i => 0),
        };
        foreach (var (layout, count, style) in layouts)
        {
            // The old array is kept so the test can check that CreateLevels destroyed every
            // previous button. Unity's == reports a destroyed object as null.
            GameObject[] old = ls.levels;
            ls.levelsLayout = layout;
            ls.CreateLevels();
            Assert.All(old, o => Assert.True(o == null));
            Assert.Equal(count, ls.levels.Length);
            for (int i = 0; i < count; i++)
            {
                LevelData d = ls.levels[i].GetComponent<LevelData>();
                // Button names and labels are 1-based, while the array is 0-based.
                Assert.Equal((i + 1).ToString(), ls.levels[i].name);
                Assert.Equal((i + 1).ToString(), d.levelNumber.text);
                Assert.Same(ls.levelsContent.transform, ls.levels[i].transform.parent);
                Assert.Same(ls.levelsData[style(i)].levelBG, d.levelBG.sprite);
            }
        }

        // AddMoreLevels appends levelstoAdd buttons numbered after totalLevels. With totalLevels
        // T, the two new ones are named T+1 and T+2.
        ls.levelstoAdd = 2;
        ls.AddMoreLevels();
        Assert.Equal(new[] { (ls.totalLevels + 1).ToString(), (ls.totalLevels + 2).ToString() }, ls.levels.Skip(ls.totalLevels).Select(l => l.name));
        GameObject[] all = ls.levels;
        ls.DeleteLevels();
        Assert.All(all, o => Assert.True(o == null));

        // A Default-layout button opens its own level.
        GameConstants.UnlockItem(GameConstants.tutorialString);
        ls.levelsLayout = LevelSelectionListener.LevelLayout.Default;
        ls.CreateLevels();
        ls.levels[1].GetComponent<LevelData>().levelBG.GetComponent<Button>().onClick.Invoke();
        StandIn.Run(1.5f);
        Assert.Equal(2, ActiveScene);

        LoadScene(0);
        // Keys 0 to 20 and stars at index 20 are saved, so the clear has something to remove at
        // both ends of the range.
        UnlockLevels(20);
        GameConstants.SaveStars(20, 2);
        Scenes.Menu.LevelSelection.ClearLevelPlayerPrefs();
        Assert.False(GameConstants.isItemUnlocked(GameConstants.levelString + 1) || GameConstants.isItemUnlocked(GameConstants.levelString + 20));
        Assert.Equal(0, GameConstants.LoadStars(20));
        // ClearAllPlayerPrefs goes further than the level clear: coins drop to 0, key 0 is gone
        // and the game counts as started for the first time.
        Scenes.Menu.LevelSelection.ClearAllPlayerPrefs();
        Assert.Equal(0, GameConstants.GetCoins());
        Assert.False(GameConstants.isItemUnlocked(GameConstants.levelString + 0));
        Assert.True(GameConstants.IsGameStartedForFirstTime());
    }

    // Job 8
    [Fact]
    public void PlayerSelectionShowsPricesSelectsOwnedAndBuysLocked()
    {
        LoadScene(0);
        PlayerSelectionListener ps = Scenes.Menu.PlayerSelection;
        // As a scene may be saved: prices hidden until the menu shows them.
        foreach (GameObject c in ps.coins) c.SetActive(false);
        Scenes.Menu.Zui.OpenMenu(Scenes.Menu.PlayerMenu);
        StandIn.Frame();
        int coins = GameConstants.GetCoins();
        int price = GameConstants.playerPrice[1];
        // Precondition for the failed purchase below: the saved coins cannot pay for player 1.
        Assert.True(coins < price);

        // Player 0 is owned and shows no price. Players 1 and 2 show theirs, and the text matches
        // playerPrice.
        Assert.Equal(new[] { false, true, true }, ps.coins.Select(c => c.activeSelf));
        for (int i = 1; i < 3; i++) Assert.Equal(GameConstants.playerPrice[i].ToString(), Child(ps.coins[i].transform, "Price").GetComponent<TMPro.TextMeshProUGUI>().text);
        Assert.All(ps.buyButtons, b => Assert.False(b.activeSelf));

        // Tapping a player that is not owned only reveals its buy button. The selection stays on
        // player 0.
        Tap(ps, "PlayerButton 1");
        Assert.True(ps.buyButtons[1].activeSelf);
        Assert.Equal(0, GameConstants.GetSelectedPlayer());
        // Buying without enough coins opens the popup with this message and changes neither coins
        // nor the unlock key.
        ps.buyButtons[1].GetComponent<Button>().onClick.Invoke();
        Assert.True(Scenes.Menu.Popup.gameObject.activeSelf);
        Assert.Equal("You dont have enough coins", Scenes.Menu.Zui.AllPopups[0].info.text);
        Assert.Equal(coins, GameConstants.GetCoins());
        Assert.False(GameConstants.isItemUnlocked(GameConstants.playerString + 1));

        // Coins are set to the price plus 50, so a successful purchase must leave exactly 50.
        GameConstants.SetCoins(price + 50, false);
        ps.buyButtons[1].GetComponent<Button>().onClick.Invoke();
        Assert.True(GameConstants.isItemUnlocked(GameConstants.playerString + 1));
        Assert.Equal(50, GameConstants.GetCoins());
        Assert.Equal(1, GameConstants.GetSelectedPlayer());
        Assert.False(ps.buyButtons[1].activeSelf);
        Assert.False(ps.coins[1].activeSelf);
        // After the purchase the selection marker is moved under the bought player's button.
        Assert.Same(Child(ps.transform, "PlayerButton 1"), ps.selectedPlayerImage.transform.parent);

        // Picking an owned player selects it and plays its select animation.
        Tap(ps, "PlayerButton 0");
        StandIn.Frame();
        Assert.Equal(0, GameConstants.GetSelectedPlayer());
        // The player model is the prefab instance named after Scenes.Players[0] with "(Clone)",
        // found anywhere under the menu.
        Assert.Equal("Select", Child(ps.transform, Scenes.Players[0].name + "(Clone)").GetComponent<Animator>().CurrentState);
        Assert.Same(Child(ps.transform, "PlayerButton 0"), ps.selectedPlayerImage.transform.parent);

        // Pack buttons glide the scroll bar (0 = first pack, 1 = last) to the pack, wrapping around.
        Assert.Equal(2, ps.playersPack.Length);
        Tap(ps, "NextPack");
        StandIn.Run(1.2f);
        Assert.Equal(1f, ps.horizontalScrollBar.value, 3);
        Tap(ps, "NextPack");
        StandIn.Run(1.2f);
        Assert.Equal(0f, ps.horizontalScrollBar.value, 3);
        Tap(ps, "PreviousPack");
        StandIn.Run(1.2f);
        Assert.Equal(1f, ps.horizontalScrollBar.value, 3);
        NoErrors();
    }

    // Job 10
    [Fact]
    public void MainMenuPlayersGeneratorReplacesAndDeletesThePlayers()
    {
        LoadScene(0);
        MainMenuListener main = Scenes.Menu.Main;
        // The current players are copied with ToArray, so the array still holds them after
        // InstantiatePlayer replaces the collection.
        GameObject[] old = main.menuPlayers.ToArray();
        Transform container = old[0].transform.parent;

        // Regeneration must destroy the old players and make one clone per Scenes.Players entry,
        // in the same order, under the same parent, turned 180° about y and using the menu
        // animator controller from Resources.
        main.InstantiatePlayer();
        Assert.All(old, o => Assert.True(o == null));
        Assert.Equal(Scenes.Players.Select(p => p.name + "(Clone)"), main.menuPlayers.Select(p => p.name));
        Assert.All(main.menuPlayers, p =>
        {
            Assert.Same(container, p.transform.parent);
            Assert.Equal(180f, p.transform.localEulerAngles.y, 3);
            Assert.Same(Resources.Load("Menu_AnimController"), p.GetComponent<Animator>().runtimeAnimatorController);
        });
        // The container holds only the new players, so none of the old ones stay behind as
        // children.
        Assert.Equal(Scenes.Players.Length, container.childCount);

        GameObject[] made = main.menuPlayers.ToArray();
        // Deleting empties both the collection and the container and destroys the objects.
        main.DelMenuPlayers();
        Assert.Empty(main.menuPlayers);
        Assert.All(made, o => Assert.True(o == null));
        Assert.Equal(0, container.childCount);
        NoErrors();
    }

    // Rule: with keys Level_0..Level_k unlocked, Play (main menu or level selection) opens level k+1
    // at build index k+1; the highest key counts, and the last level never maps to the tutorial.
    [Fact]
    public void PlayOpensTheLevelAfterTheHighestUnlockedKey()
    {
        // Level scenes fill build indexes 1 to Tutorial-1, so "levels" is both the count and the
        // last level's index.
        int levels = Tutorial - 1;
        // Three key sets: 0-3 expects level 4; {0,6} expects 7, because the highest key counts and
        // the gap does not; every key 0..levels expects levels, because Min stops it from reaching
        // the tutorial's index.
        foreach (int[] keys in new[] { new[] { 0, 1, 2, 3 }, new[] { 0, 6 }, Enumerable.Range(0, levels + 1).ToArray() })
        {
            // PlayerPrefs is wiped each round so keys from the last set do not raise the highest
            // key.
            PlayerPrefs.DeleteAll();
            GameConstants.UnlockItem(GameConstants.tutorialString);
            foreach (int k in keys) GameConstants.UnlockItem(GameConstants.levelString + k);
            int expected = Math.Min(keys.Max() + 1, levels);

            LoadScene(0);
            Tap(Scenes.Menu.Main, "Play");
            StandIn.Run(1.5f);
            Assert.Equal(expected, ActiveScene);
            Assert.Equal(expected, GameConstants.currentLevel);

            LoadScene(0);
            Tap(OpenLevelSelection(), "PlayLatest");
            StandIn.Run(1.5f);
            Assert.Equal(expected, ActiveScene);
        }
    }

    // Rule: the latest level played from the level selection starts as that level (its enemies).
    [Fact]
    public void PlayLatestFromLevelSelectionStartsTheLevelItLoads()
    {
        GameConstants.UnlockItem(GameConstants.tutorialString);
        // Keys 0 to 3 make level 4 the latest, which PlayLatest must both load and start with its
        // own enemies.
        UnlockLevels(3);
        LoadScene(0);
        Tap(OpenLevelSelection(), "PlayLatest");
        StandIn.Run(2f);
        Assert.Equal(4, ActiveScene);
        Assert.Equal(4, GameConstants.currentLevel);
        Assert.Equal(Scenes.Level.Enemies.Length.ToString(), Scenes.Level.Hud.txtEnemiesRemaining.text);
        NoErrors();
    }

    // Rule: after winning level 1 (the game writes Level_1 and LevelStars_0), level 2 shows open
    // and level 3 locked; stars are clamped to 3.
    [Fact]
    public void LevelSelectionAfterWinningLevelOneOpensLevelTwoOnly()
    {
        GameConstants.UnlockItem(GameConstants.tutorialString);
        Scenes.LevelScene level = OpenLevel(1);
        // PlayLevel reports whether the level was won. A win is what writes the level 2 key and
        // level 1's stars.
        Assert.True(Player.PlayLevel(_ => { }), "level 1 was not won");
        level.HomeButton.onClick.Invoke();
        StandIn.Run(2f);
        Assert.Equal(0, ActiveScene);
        // Nine stars are saved for index 1 (level 2) to show that the display holds at three
        // filled stars.
        GameConstants.SaveStars(1, 9);

        LevelSelectionListener ls = OpenLevelSelection();
        LevelData[] data = ls.levels.Select(l => l.GetComponent<LevelData>()).ToArray();
        Assert.False(data[0].levelLockedBG.gameObject.activeSelf);
        Assert.False(data[1].levelLockedBG.gameObject.activeSelf);
        Assert.True(data[2].levelLockedBG.gameObject.activeSelf);
        // Level 1's stars come from the real win, so the test reads them back and allows 1 to 3.
        int won = GameConstants.LoadStars(0);
        Assert.InRange(won, 1, 3);
        Assert.Equal((won, 3 - won), (Shown(data[0].levelStars), Shown(data[0].levelEmptyStars)));
        Assert.Equal((3, 0), (Shown(data[1].levelStars), Shown(data[1].levelEmptyStars)));
        Assert.Equal((0, 0), (Shown(data[2].levelStars), Shown(data[2].levelEmptyStars)));
        // Level 2, the highest open level, carries the selected sprite.
        Assert.Same(ls.selectedSprite, data[1].levelBG.sprite);
        NoErrors();
    }

    // Rule: survival stays locked (popup) with keys Level_0..Level_19 and opens with Level_20.
    [Fact]
    public void SurvivalUnlocksWhenLevelKeyTwentyIsUnlocked()
    {
        GameConstants.UnlockItem(GameConstants.tutorialString);
        // Keys 0 to 19 are twenty keys, one short of what survival needs.
        UnlockLevels(19);
        LoadScene(0);
        LevelSelectionListener ls = OpenLevelSelection();
        Assert.True(ls.survivalLockButton.activeSelf);
        Tap(ls, "SurvivalMode");
        StandIn.Run(1.5f);
        Assert.Equal(0, ActiveScene);
        Assert.True(Scenes.Menu.Popup.gameObject.activeSelf);
        Assert.Equal("Complete atleast 20 levels to Unlock this mode", Scenes.Menu.Zui.AllPopups[0].info.text);

        // Adding key 20 unlocks survival. Its random pick can then be any of levels 1 to 21.
        GameConstants.UnlockItem(GameConstants.levelString + 20);
        LoadScene(0);
        ls = OpenLevelSelection();
        Assert.False(ls.survivalLockButton.activeSelf);
        Tap(ls, "SurvivalMode");
        StandIn.Run(2f);
        Assert.InRange(ActiveScene, 1, 21);
        Assert.Equal(ActiveScene, GameConstants.currentLevel);
        Assert.Equal(GameConstants.LEVELMODE.SURVIVAL, GameConstants.levelMode);
        Assert.Equal(3, Scenes.Level.Hud.totalPunches);
        NoErrors();
    }

    // Rule: opening a level records "level" up to 14 and "levelHigh" past it, once per new maximum,
    // raising the stored maximum.
    [Fact]
    public void OpeningLevelsRecordsProgressAnalytics()
    {
        GameConstants.UnlockItem(GameConstants.tutorialString);
        UnlockLevels(20);
        // Counts every printed line that starts with the LevelNumber analytics marker, whichever
        // parameter it carries.
        Func<int> events = () => Printed.Split('\n').Count(l => l.StartsWith("[analytics] LevelNumber"));
        // Each Open reloads the menu, so every level is entered through the level selection in the
        // same way.
        void Open(int n) { LoadScene(0); OpenLevelSelection(); TapLevelButton(n); Assert.Equal(n, ActiveScene); }

        Open(1);
        Assert.Contains("[analytics] LevelNumber level=1", Printed);
        Assert.Equal(1, GameConstants.getinitialMaximumLevelPlayed());
        // Opening level 1 again is not a new maximum, so no second event is sent.
        Open(1);
        Assert.Equal(1, events());

        // 14 still counts as "level": the initial maximum becomes 14 and the high maximum stays 0.
        Open(14);
        Assert.Contains("[analytics] LevelNumber level=14", Printed);
        Assert.Equal(14, GameConstants.getinitialMaximumLevelPlayed());
        Assert.Equal(0, GameConstants.getMaximumLevelPlayed());

        // 15 is the first level past 14, so it is sent as levelHigh. Events so far are for 1, 14
        // and 15, which makes 3.
        Open(15);
        Assert.Contains("[analytics] LevelNumber levelHigh=15", Printed);
        Assert.Equal(15, GameConstants.getMaximumLevelPlayed());
        Assert.Equal(3, events());

        // Only a new highest level past 14 is sent as levelHigh.
        Open(20);
        // 16 and 17 come after 20 and are below it, so only 15 and 20 produce levelHigh events.
        Open(16);
        Open(17);
        Assert.Equal(20, GameConstants.getMaximumLevelPlayed());
        Assert.Equal(2, Printed.Split('\n').Count(l => l.StartsWith("[analytics] LevelNumber levelHigh")));
        NoErrors();
    }

    // Rule: whichever Play comes first (a level button, the level selection's Play, the main Play)
    // goes to the tutorial, the last scene, and marks it played; the others then go to levels.
    [Fact]
    public void TutorialComesFirstFromEveryPlayButton()
    {
        // Nothing is saved yet, so even a tap on level 5 goes to the tutorial: level 0, Easy and
        // no analytics event.
        LoadScene(0);
        OpenLevelSelection();
        TapLevelButton(5);
        Assert.Equal(Tutorial, ActiveScene);
        Assert.Equal(GameConstants.GAMEMODE.TUTORIAL, GameConstants.gameMode);
        Assert.Equal(0, GameConstants.currentLevel);
        Assert.Equal(GameConstants.LevelDifficulty.Easy, GameConstants.levelDifficulty);
        Assert.DoesNotContain("[analytics]", Printed);

        // The tutorial now counts as played, so the main Play goes to level 1.
        LoadScene(0);
        Tap(Scenes.Menu.Main, "Play");
        StandIn.Run(1.5f);
        Assert.Equal(1, ActiveScene);
        Assert.Equal(GameConstants.GAMEMODE.DEFAULT, GameConstants.gameMode);

        LoadScene(0);
        // ResetTutorialMode makes the tutorial due again, so the level selection's PlayLatest is
        // sent there.
        Scenes.Menu.Main.ResetTutorialMode();
        Tap(OpenLevelSelection(), "PlayLatest");
        StandIn.Run(1.5f);
        Assert.Equal(Tutorial, ActiveScene);
        Assert.Equal(GameConstants.GAMEMODE.TUTORIAL, GameConstants.gameMode);

        // With the tutorial played again, a level button opens its own level.
        LoadScene(0);
        OpenLevelSelection();
        TapLevelButton(1);
        Assert.Equal(1, ActiveScene);
        Assert.Equal(GameConstants.GAMEMODE.DEFAULT, GameConstants.gameMode);
    }
}
