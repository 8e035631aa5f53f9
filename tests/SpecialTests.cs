/*
 * Plays levels through taps and timed frames to check the golden punch, survival runs, the
 * tutorial, enemy and hurdle behaviour, FPS counters, the camera glide, fading and analytics. The
 * helpers aim by the arrow's direction: Miss waits until the arrow points at least 12° away from
 * every living enemy, while Hit taps on an enemy and waits until the HUD's enemy count drops.
 * Waiting loops step time in FrameTime frames up to a set limit. If a state is never reached, the
 * following assertion fails instead of the loop running forever.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Jobs 23-27 of jobs.md (golden punch, survival, tutorial, enemies and hurdles, small parts),
// then the rules they rest on.
public class SpecialTests : GameTest
{
    /// <summary>
    /// One frame is 1/30 s, so a 10 s limit is 300 frames and the FPS counters are expected to read
    /// 30.00.
    /// </summary>
    const float FrameTime = 1f / 30f;

    // The weapon in the player's right hand.
    static GameObject HeldWeapon()
    {
        // The weapon is taken to be the last child of the right-hand bone.
        Transform hand = Scenes.Level.Player.player.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.RightHand);
        return hand.GetChild(hand.childCount - 1).gameObject;
    }

    /// <summary>
    /// Unlike a deep search, this looks only at direct children and throws when none has the name.
    /// </summary>
    static GameObject Child(Component parent, string name)
    {
        Transform t = parent.transform;
        for (int i = 0; i < t.childCount; i++) if (t.GetChild(i).name == name) return t.GetChild(i).gameObject;
        throw new InvalidOperationException("no child " + name);
    }

    // Degrees between the arrow and the nearest living enemy, seen from above.
    static float ArrowAngleToNearestEnemy()
    {
        Transform arrow = Scenes.Level.Arrow.transform;
        // Atan2(x, z) gives the heading in the ground plane, with 0 along +z.
        double aim = Math.Atan2(arrow.forward.x, arrow.forward.z);
        // With no living enemy, DefaultIfEmpty yields 180, which Miss treats as far enough away to
        // tap.
        return Scenes.Level.Enemies.Where(e => !e.isDead).Select(e =>
        {
            Vector3 to = e.transform.position - arrow.position;
            double d = Math.Abs(Math.Atan2(to.x, to.z) - aim) * 180.0 / Math.PI;
            return (float)d;
        }).DefaultIfEmpty(180f).Min();
    }

    // Waits for the level's traffic to send out its first car.
    static GameObject FirstCarOnTheStreet(Scenes.LevelScene l)
    {
        GameObject car = null;
        // Polls the "Car" pool each frame for up to 10 s. If no car ever becomes active, car stays
        // null and the NotNull check fails.
        for (float t = 0f; t < 10f && car == null; t += FrameTime)
        {
            StandIn.Frame();
            car = l.Hurdles.poolDictionary["Car"].FirstOrDefault(c => c.activeSelf);
        }
        Assert.NotNull(car);
        return car;
    }

    // Taps when the arrow points well away from every enemy: a punch spent, nobody hit.
    static void Miss()
    {
        HudManager hud = Scenes.Level.Hud;
        // The counts are read before the tap, so afterwards exactly one punch is gone and the
        // enemy count is unchanged.
        int punches = hud.totalPunches, enemies = hud.totalEnemies;
        // Waits until the arrow is at least 12° from the nearest living enemy, or until 10 s pass.
        for (float t = 0f; t < 10f && ArrowAngleToNearestEnemy() < 12f; t += FrameTime) StandIn.Frame();
        Player.Tap();
        StandIn.Run(1.2f);
        Assert.Equal(punches - 1, hud.totalPunches);
        Assert.Equal(enemies, hud.totalEnemies);
    }

    // Taps on an enemy and waits for it to die.
    static void Hit()
    {
        // Waits up to 2 s for the enemy count to fall by exactly one, then 0.8 s more so the throw
        // can finish.
        int enemies = Scenes.Level.Hud.totalEnemies;
        AimAndTap();
        for (float t = 0f; t < 2f && Scenes.Level.Hud.totalEnemies == enemies; t += FrameTime) StandIn.Frame();
        Assert.Equal(enemies - 1, Scenes.Level.Hud.totalEnemies);
        StandIn.Run(0.8f);
    }

    [Fact]
    public void GoldenPunchTurnsGoldenFreezesOnTheSplitHintSplitsAndOpensTheShopWhenNoneLeft()
    {
        Scenes.LevelScene l = OpenLevel(1);
        HudManager hud = l.Hud;
        int golden = GameConstants.GetGoldenPunches();
        Assert.True(golden > 0);

        // The golden button swaps the held weapon for the one tagged "Weapon/Golden" and takes one
        // from the saved count and the HUD text.
        l.GoldenPunchButton.onClick.Invoke();
        StandIn.Frame();
        GameObject punch = HeldWeapon();
        Assert.Equal("Weapon/Golden", punch.tag);
        Assert.Equal(golden - 1, GameConstants.GetGoldenPunches());
        Assert.Equal((golden - 1).ToString(), hud.goldenPunchesTxt.text);

        // First golden throw: the game freezes on the "tap to split" hint.
        AimAndTap();
        // Waits up to 2 s for the split hint. Time.timeScale must then be 0.
        for (float t = 0f; t < 2f && !hud.gPTapHere.activeSelf; t += FrameTime) StandIn.Frame();
        Assert.True(hud.gPTapHere.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Vector3 frozen = punch.transform.position;
        StandIn.Run(0.5f);
        // The punch's position is compared exactly, so any movement during the half second of
        // pause fails the test.
        Assert.Equal(frozen, punch.transform.position);

        // A second tap splits it: the side punches fly off and apart.
        GameObject[] sides = punch.GetComponent<WeaponController>().secPunches;
        Quaternion[] turns = sides.Select(s => s.transform.localRotation).ToArray();
        Player.Tap();
        StandIn.Frame();
        Assert.Equal(1f, Time.timeScale);
        Assert.False(hud.gPTapHere.activeSelf);
        Assert.True(GameConstants.IsGoldenPunchUsed());
        Assert.All(sides, s => Assert.True(s.activeInHierarchy));
        // The spacing is measured right after the split. After 0.3 s both sides must be more than
        // 5 units past the frozen z and more than 1 unit further apart.
        float apart = Vector3.Distance(sides[0].transform.position, sides[1].transform.position);
        StandIn.Run(0.3f);
        Assert.All(sides, s => Assert.True(s.transform.position.z > frozen.z + 5f));
        Assert.True(Vector3.Distance(sides[0].transform.position, sides[1].transform.position) > apart + 1f);

        // Back with the punch, the side punches are turned as before the split.
        StandIn.Run(2.5f);
        Assert.Equal(turns, sides.Select(s => s.transform.localRotation).ToArray());

        // None left: the golden punch menu opens and pauses; the store refuses; AddPunches grants.
        l.GoldenPunchButton.onClick.Invoke();
        StandIn.Frame();
        Assert.True(l.GoldenPunchMenu.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.NotEqual("Weapon/Golden", HeldWeapon().tag);
        // The store purchase only prints a "[store]" line and leaves the count as it was.
        l.GoldenPunchShop.BuyGoldenPunch();
        Assert.Contains("[store]", Printed);
        Assert.Equal(golden - 1, GameConstants.GetGoldenPunches());
        l.GoldenPunchShop.AddPunches();
        StandIn.Frame();
        // AddPunches adds punchesToGet to what is left, and both the HUD and the header must show
        // the new total.
        int granted = golden - 1 + l.GoldenPunchShop.punchesToGet;
        Assert.Equal(granted, GameConstants.GetGoldenPunches());
        Assert.Equal(granted.ToString(), hud.goldenPunchesTxt.text);
        Assert.Equal(granted.ToString(), l.Header.goldenPunchesTxt.text);
        // The header's punch effect must be active, and its last child must have spawned icons.
        GameObject icons = l.Header.GetComponent<CoinCollectFx>().punchFX;
        Assert.True(icons.activeSelf);
        Assert.True(icons.transform.GetChild(icons.transform.childCount - 1).childCount > 0);
    }

    [Fact]
    public void SurvivalGivesPunchesBackCarriesThemOnAndRewardsAndRecordsTheRunAfterALoss()
    {
        LoadScene(0);
        // Survival is started straight from the main menu listener.
        Scenes.Menu.Main.PlaySurvivalMode();
        StandIn.Run(1.5f);
        Scenes.LevelScene l = Scenes.Level;
        int first = ActiveScene;
        // A run starts with 3 punches and the survival level counter at 1.
        Assert.Equal("3", l.Hud.txtTotalPunches.text);
        Assert.Equal("1", l.Hud.survivalLevelsText.text);

        // A kill gives the punch back; its icon flies to the punches counter.
        Hit();
        Assert.Equal(3, l.Hud.totalPunches);
        Transform icon = l.Hud.origin.transform.GetChild(0);
        Assert.Equal(l.Hud.punchDestination.transform.position, icon.position);

        // Clearing the level leads to another random level with the punches carried.
        int carried = 0;
        // Taps while enemies remain, in 1.3 s steps for up to 20 s, until another scene loads. The
        // punches left at the moment the level is cleared are stored in carried, to compare with
        // the next level's HUD.
        for (float t = 0f; t < 20f && ActiveScene == first; t += 1.3f)
        {
            if (l.Hud.totalEnemies > 0) AimAndTap();
            StandIn.Run(1.3f);
            if (l.Hud.totalEnemies == 0 && carried == 0) carried = l.Hud.totalPunches;
        }
        Assert.NotEqual(first, ActiveScene);
        StandIn.Run(0.5f);
        l = Scenes.Level;
        Assert.Equal(ActiveScene, GameConstants.currentLevel);
        Assert.Equal(carried.ToString(), l.Hud.txtTotalPunches.text);
        Assert.Equal("2", l.Hud.survivalLevelsText.text);

        // Losing now with one enemy left goes through the save-me screen, then shows the reward for
        // one cleared level instead of the failed menu.
        while (l.Hud.totalEnemies > 1) Hit();
        while (l.Hud.totalPunches > 0) Miss();
        // 3 s brings up the save-me screen. 3.5 s more passes it by and shows the complete menu,
        // not the failed menu.
        StandIn.Run(3f);
        Assert.True(l.SaveMeMenu.gameObject.activeSelf);
        StandIn.Run(3.5f);
        Assert.True(l.CompleteMenu.gameObject.activeSelf);
        Assert.False(l.FailedMenu.gameObject.activeSelf);
        // One cleared level is tier 1/5 = 0, so the reward is SurvivalReward[0], paid in coins on
        // Collect.
        int reward = GameConstants.SurvivalReward[0];
        Assert.Equal(reward.ToString(), l.Complete.coinsEarnedText.text);
        int coins = GameConstants.GetCoins();
        l.CollectButton.onClick.Invoke();
        Assert.Equal(coins + reward, GameConstants.GetCoins());
        Assert.Equal("1", l.Complete.levelsCompletedText.text);

        // Restart records the best run and starts a new one.
        l.Complete.RestartLevel();
        StandIn.Run(1.5f);
        Assert.Equal(1, GameConstants.GetMaxSurvivedLevels());
        Assert.Equal(0, GameConstants.survivalLevelsCompleted);
        Assert.Equal("3", Scenes.Level.Hud.txtTotalPunches.text);
        Assert.Equal("1", Scenes.Level.Hud.survivalLevelsText.text);
    }

    [Fact]
    public void TutorialCountsTapsOnlyOnTheHintPointsTheWayAndLeadsToLevelOne()
    {
        LoadScene(0);
        // CheckForTutorial is called directly. With no tutorial key saved, it loads the last build
        // index.
        Scenes.Menu.Main.CheckForTutorial();
        StandIn.Run(1.5f);
        Assert.Equal(SceneManager.sceneCountInBuildSettings - 1, ActiveScene);
        Scenes.LevelScene l = Scenes.Level;
        HudManager hud = l.Hud;
        int punches = hud.totalPunches;

        // A tap before the hint does nothing.
        Player.Tap();
        StandIn.Run(0.5f);
        Assert.Equal(punches, hud.totalPunches);

        int taps = 0;
        // Runs for up to 40 s, until the complete menu opens. A tap is made only while the tap
        // hint is visible in the hierarchy.
        for (float t = 0f; t < 40f && !l.CompleteMenu.gameObject.activeSelf; t += FrameTime)
        {
            if (hud.tutorialTap.activeInHierarchy)
            {
                // The arrow has stopped on an enemy.
                Assert.False(l.Player.rotate);
                Assert.True(Player.ArrowOnEnemy());
                Player.Tap();
                taps++;
                StandIn.Frame();
                Assert.False(hud.tutorialTap.activeInHierarchy);
                // The first tap points out the enemies and punches; the pointers hide 3 s later.
                if (taps == 1) Assert.True(hud.enemyPointer.activeSelf && hud.punchesPointer.activeSelf);
            }
            StandIn.Frame();
        }
        Assert.True(l.CompleteMenu.gameObject.activeSelf);
        Assert.False(hud.enemyPointer.activeSelf || hud.punchesPointer.activeSelf);
        // The tutorial takes exactly two hinted taps, and each one costs a punch.
        Assert.Equal(2, taps);
        Assert.Equal(punches - taps, hud.totalPunches);
        Assert.False(hud.goldenPunchTutorial.activeSelf);

        // Next leaves the tutorial for level 1 in default mode, with the punch count that its
        // difficulty gives.
        l.NextButton.onClick.Invoke();
        StandIn.Run(1.5f);
        Assert.Equal(1, ActiveScene);
        Assert.Equal(1, GameConstants.currentLevel);
        Assert.Equal(GameConstants.GAMEMODE.DEFAULT, GameConstants.gameMode);
        Assert.Equal(GameConstants.punchesByMode[GameConstants.difficulties_Level[1]], Scenes.Level.Hud.totalPunches);
    }

    [Fact]
    public void EnemiesPatrolAndParachuteBirdsFlyFreeLanesAndWindowsOpenAndClose()
    {
        // Level 2: birds, and a parachute on the last enemy.
        Scenes.LevelScene l = OpenLevel(2);
        // Every enemy starts in Idle with an IdleBlend in [0, 2]. At least two enemies differ, so
        // the blend is not a single shared value.
        Animator[] anims = l.Enemies.Select(e => e.GetComponent<Animator>()).ToArray();
        float[] blends = anims.Select(a => a.GetFloat("IdleBlend")).ToArray();
        Assert.All(anims, a => Assert.Equal("Idle", a.CurrentState));
        Assert.All(blends, b => Assert.InRange(b, 0f, 2f));
        Assert.True(blends.Distinct().Count() > 1);
        // The hurdle manager's difficulty must equal the level difficulty by integer value across
        // the two enums.
        Assert.Equal((HurdleManager.DifficultyLevels)(int)GameConstants.levelDifficulty, l.Hurdles.difficulty);

        // A copy of the building whose windows are set to stay open past their slot's next opening.
        WindowsManager slow = UnityEngine.Object.Instantiate(l.Windows.gameObject).GetComponent<WindowsManager>();
        slow.openDuration = 10f;

        ParachuteEnemy parachute = l.Enemies.Last().GetComponent<ParachuteEnemy>();
        Vector3[] start = l.Enemies.Select(e => e.transform.position).ToArray();
        Vector3[] lanes = l.Hurdles.vehicleStartPosition.Select(v => v.position).ToArray();
        // These flags gather events over the 16 s (480 frames) of the loop, because each event may
        // happen on any frame.
        bool laneClosedBehindNewBird = false, windowClosed = false, birdSwitchedOff = false;
        for (float t = 0f; t < 16f; t += FrameTime)
        {
            StandIn.Frame();
            foreach (GameObject bird in l.Hurdles.poolDictionary["Birds"])
            {
                HurdleMovement m = bird.GetComponent<HurdleMovement>();
                // A bird within 1 unit of its lane's start point has just been sent out, so that
                // lane must be closed to new spawns.
                if (bird.activeSelf && Vector3.Distance(bird.transform.position, lanes[m.currentLane]) < 1f)
                    laneClosedBehindNewBird |= !l.Hurdles.vehicleStartPosition[m.currentLane].isAllowed;
                // A bird counts as switched off once it is inactive with currentDistance beyond
                // distanceToDisable.
                birdSwitchedOff |= !bird.activeSelf && m.currentDistance > m.distanceToDisable;
            }
            // Both buildings are checked every frame: never more open windows than windowAtATime.
            Assert.True(l.Windows.windows.Count(w => w.CurrentState == "Open") <= l.Windows.windowAtATime);
            Assert.True(slow.windows.Count(w => w.CurrentState == "Open") <= slow.windowAtATime);
            windowClosed |= l.Windows.windows.Any(w => w.CurrentState == "Close");
            // Once startingDuration.y seconds have passed, the last enemy must be parachuting,
            // with the Parachute parameter equal to its enemyNumber.
            if (t > parachute.startingDuration.y)
            {
                Assert.Equal("StartParachute", anims.Last().CurrentState);
                Assert.Equal(parachute.enemyNumber, anims.Last().GetFloat("Parachute"));
            }
        }
        Assert.True(laneClosedBehindNewBird);
        Assert.True(birdSwitchedOff);
        Assert.True(windowClosed);

        // Enemies walked along their patrol lines.
        Movement[] patrols = l.EnemyMovement.enemies;
        // At least one enemy must have moved more than 1 unit from where it started.
        Assert.Contains(l.Enemies, e => Vector3.Distance(e.transform.position, start[Array.IndexOf(l.Enemies, e)]) > 1f);
        for (int i = 0; i < patrols.Length; i++)
        {
            // Patrols run along x only: each enemy stays between its first and second movement
            // points, with 0.01 slack, and keeps its starting z to 3 decimals.
            Assert.InRange(l.Enemies[i].transform.position.x, patrols[i].movements[0].position.x - 0.01f, patrols[i].movements[1].position.x + 0.01f);
            Assert.Equal(start[i].z, l.Enemies[i].transform.position.z, 3);
        }
    }

    [Fact]
    public void FpsCountersCameraGlideFadeAndLevelAnalytics()
    {
        LoadScene(0, 1.5f);
        Scenes.MenuScene m = Scenes.Menu;
        // With 1/30 s frames this is "30.00", the text both counters should show.
        string rate = (1f / FrameTime).ToString("f2");
        FPSCounter counter = GameObject.Find("FPS").GetComponent<FPSCounter>();
        FPSTest test = GameObject.Find("FPSTest").GetComponent<FPSTest>();
        // Both prefixes, "FPS - " and "FPS = ", are six characters long, so Substring(6) below
        // leaves just the number.
        Assert.Equal("FPS - " + rate, counter.fpsText.text);
        Assert.Equal("FPS = " + rate, test.txtFps.text);
        Assert.Equal(60, Application.targetFrameRate);
        // Paused frames count as 0, so the reading after a pause drops (and is a number).
        GameConstants.PauseGame();
        StandIn.Run(0.6f);
        GameConstants.UnPause();
        StandIn.Run(0.55f);
        Assert.InRange(float.Parse(counter.fpsText.text.Substring(6)), 0f, 29f);
        Assert.InRange(float.Parse(test.txtFps.text.Substring(6)), 0f, 29f);

        // The camera glides towards a new spot, closing most of the gap in two seconds.
        Transform cam = m.Camera.transform;
        // The distance is read at 0, 1 and 2 s. It must shrink each time and be under half the
        // starting gap after 2 s.
        float gap = Vector3.Distance(cam.position, m.CameraSpot.position);
        m.Camera.Move(m.CameraSpot);
        StandIn.Run(1f);
        float half = Vector3.Distance(cam.position, m.CameraSpot.position);
        StandIn.Run(1f);
        float later = Vector3.Distance(cam.position, m.CameraSpot.position);
        Assert.True(half < gap && later < half && later < gap / 2f);

        // A level button: analytics for the level, the screen fades out, the level loads.
        GameConstants.UnlockItem(GameConstants.tutorialString);
        m.Zui.OpenMenu(m.LevelMenu);
        StandIn.Run(0.5f);
        m.LevelSelection.levels[1].GetComponent<LevelData>().levelBG.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        // The analytics line and the fade-out flag are set at the moment of the click, before the
        // load. After the 1.5 s load the flag is cleared.
        Assert.Contains("[analytics] LevelNumber level=2", Printed);
        Assert.True(UnityEngine.Object.FindObjectOfType<FadeInOutManager>().anim.GetBool("FadeOut"));
        StandIn.Run(1.5f);
        Assert.Equal(2, ActiveScene);
        Assert.False(UnityEngine.Object.FindObjectOfType<FadeInOutManager>().anim.GetBool("FadeOut"));
        // The first menu's FPS canvas is kept across loads; the next menu's own copy goes.
        GameObject kept = GameObject.Find("FPSCanvas");
        kept.name = "KeptFPS";
        LoadScene(0);
        Assert.Null(GameObject.Find("FPSCanvas"));
        // Unity's bool test checks that the first counter and the kept canvas were not destroyed.
        Assert.True(counter && kept);
    }

    // Rules the jobs rest on.

    [Fact]
    public void GoldenPunchHintShowsAfterAPunchWithoutAKillUntilTheGoldenPunchIsUsed()
    {
        Scenes.LevelScene l = OpenLevel(1);
        GameObject hint = l.Hud.goldenPunchTutorial;
        // A punch that kills leaves the golden punch hint hidden. The miss after it shows the
        // hint.
        Hit();
        StandIn.Run(2f);
        Assert.False(hint.activeSelf);
        Miss();
        StandIn.Run(1.5f);
        Assert.True(hint.activeSelf);
        // Taking the golden punch hides the hint at once.
        l.GoldenPunchButton.onClick.Invoke();
        StandIn.Frame();
        Assert.False(hint.activeSelf);

        // Used once (thrown and split), the hint is gone for good: a kill then a miss shows nothing.
        l.Lightning.SetActive(false);
        // Throws, waits up to 2 s for the split hint, then taps to split, which marks the golden
        // punch as used.
        AimAndTap();
        for (float t = 0f; t < 2f && !l.Hud.gPTapHere.activeSelf; t += FrameTime) StandIn.Frame();
        Player.Tap();
        StandIn.Run(2f);
        Assert.True(GameConstants.IsGoldenPunchUsed());
        // In a new level after that, a kill followed by a miss no longer shows the hint.
        l = OpenLevel(1);
        Hit();
        Miss();
        StandIn.Run(1.5f);
        Assert.False(l.Hud.goldenPunchTutorial.activeSelf);
    }

    [Fact]
    public void AGoldenPunchThatLandsUnsplitLeavesTheNextTapAThrow()
    {
        // The golden punch is marked as used beforehand.
        GameConstants.GoldenPunchUsed();
        Scenes.LevelScene l = OpenLevel(3);
        l.Lightning.SetActive(false);
        l.GoldenPunchButton.onClick.Invoke();
        StandIn.Frame();
        // Punches are counted after the golden punch is taken. It kills and lands without a split,
        // so isGoldenPunchReleased is false. The next tap is then an ordinary throw, and the count
        // ends one below that figure.
        int punches = l.Hud.totalPunches;
        Hit();
        Assert.False(GameConstants.isGoldenPunchReleased);
        AimAndTap();
        StandIn.Run(0.5f);
        Assert.Equal(punches - 1, l.Hud.totalPunches);
    }

    [Fact]
    public void SurvivalRewardIsCoinsUnderTenLevelsThenGoldenPunchesByTier()
    {
        LoadScene(0);
        Scenes.Menu.Main.PlaySurvivalMode();
        StandIn.Run(1.5f);
        Scenes.LevelScene l = Scenes.Level;
        // tier = survived / 5 gives 4→0, 9→1, 10→2, 17→3. Runs under 10 levels pay coins. From 10
        // on they pay golden punches, and the number of stars shown equals the tier.
        foreach (int survived in new[] { 4, 9, 10, 17 })
        {
            // The level complete menu as a lost survival run opens it.
            GameConstants.survivalLevelsCompleted = survived;
            l.Zui.OpenMenu(l.CompleteMenu);
            StandIn.Run(0.5f);
            int tier = survived / 5, reward = GameConstants.SurvivalReward[tier];
            bool coins = survived < 10;
            Assert.Equal(reward.ToString(), l.Complete.coinsEarnedText.text);
            Assert.Same(coins ? l.Complete.coinSprite : l.Complete.goldenPunchSprite, l.Complete.coinImage.sprite);
            Assert.Equal(tier, l.Stars.starObjects.Count(s => s.activeSelf));

            // Collect must add the reward to coins or to golden punches, never to both.
            int coinsBefore = GameConstants.GetCoins(), punchesBefore = GameConstants.GetGoldenPunches();
            l.CollectButton.onClick.Invoke();
            Assert.Equal(coinsBefore + (coins ? reward : 0), GameConstants.GetCoins());
            Assert.Equal(punchesBefore + (coins ? 0 : reward), GameConstants.GetGoldenPunches());
            Assert.Equal(survived.ToString(), l.Complete.levelsCompletedText.text);
            // Goes back to the HUD and waits 3 s before the next case opens the complete menu
            // again.
            l.Zui.OpenMenu(l.HudMenu);
            StandIn.Run(3f);
        }
    }

    [Fact]
    public void BestSurvivalRunIsKeptAndANewRunStartsWithThreePunches()
    {
        // Saving 12 and then 5 keeps 12 as the best run while the last run reads 5.
        GameConstants.survivalLevelsCompleted = 12;
        GameConstants.SaveSurvivedLevels();
        GameConstants.survivalLevelsCompleted = 5;
        GameConstants.SaveSurvivedLevels();
        Assert.Equal(12, GameConstants.GetMaxSurvivedLevels());
        Assert.Equal(5, GameConstants.GetSurvivedLevels());

        // The reset clears the current run, sets survival punches from 7 back to 3 and keeps the
        // best run.
        GameConstants.SaveSurvivalPunches(7);
        GameConstants.ResetSurvivalMode();
        Assert.Equal(0, GameConstants.survivalLevelsCompleted);
        Assert.Equal(0, GameConstants.GetSurvivedLevels());
        Assert.Equal(3, GameConstants.GetSurvivalPunches());
        Assert.Equal(12, GameConstants.GetMaxSurvivedLevels());
    }

    [Fact]
    public void HurdleSoundIsMutedWhilePausedAndBackOnResume()
    {
        Scenes.LevelScene l = OpenLevel(3);
        // The first car sent out is taken because its engine source is already playing unmuted.
        AudioSource engine = FirstCarOnTheStreet(l).GetComponent<AudioSource>();
        Assert.False(engine.mute);

        // Pause mutes the hurdle's engine sound. Resume under the pause menu unmutes it.
        l.Hud.pauseButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        StandIn.Frame();
        Assert.True(engine.mute);
        Child(l.Pause, "Resume").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        StandIn.Frame();
        Assert.False(engine.mute);
    }

    // Rule: a train manager given one lane, the least its tooltip asks for, starts and sends trains.
    [Fact]
    public void ATrainManagerWithOneLaneSendsTrains()
    {
        Scenes.LevelScene l = OpenLevel(1);
        // The object stays inactive while the component is set up, so its Awake and OnEnable run
        // only once the lane and vehicles are in place.
        GameObject go = new GameObject("OneLane");
        go.SetActive(false);
        HurdleManager trains = go.AddComponent<HurdleManager>();
        trains.vehicleType = HurdleManager.VehicleType.Train;
        trains.vehicles = l.Hurdles.vehicles;
        // One lane starting at x -12. After 3 s that start x is expected to read -14, and at least
        // one pooled train to be active.
        trains.vehicleStartPosition = new System.Collections.Generic.List<Vehicle> { new Vehicle { lane = 1, position = new Vector3(-12f, 0f, 8f) } };
        go.SetActive(true);
        StandIn.Run(3f);
        Assert.Equal(-14f, trains.vehicleStartPosition[0].position.x);
        Assert.Contains(trains.poolDictionary["Train"], t => t.activeSelf);
    }

    // Rule: a pooled car sent out again switches off as far out as the first time.
    [Fact]
    public void AReusedHurdleSwitchesOffAtTheSameDistance()
    {
        Scenes.LevelScene l = OpenLevel(3);
        // Each car's activeSelf from the previous frame is kept in shown. An inactive-to-active
        // change counts as one spawn and is the moment distanceToDisable is checked.
        HurdleMovement[] cars = l.Hurdles.poolDictionary["Car"].Select(c => c.GetComponent<HurdleMovement>()).ToArray();
        int[] spawns = new int[cars.Length];
        bool[] shown = new bool[cars.Length];
        for (float t = 0f; t < 40f; t += FrameTime)
        {
            StandIn.Frame();
            for (int i = 0; i < cars.Length; i++)
            {
                if (cars[i].gameObject.activeSelf && !shown[i])
                {
                    spawns[i]++;
                    // The switch-off distance is 10 plus the lane start's z, for example 18 for a
                    // lane at z 8, on every spawn, including reuse.
                    Assert.Equal(10f + l.Hurdles.vehicleStartPosition[cars[i].currentLane].position.z, cars[i].distanceToDisable);
                }
                shown[i] = cars[i].gameObject.activeSelf;
            }
        }
        // Over 40 s at least one car must spawn twice, so the reuse case is really covered.
        Assert.Contains(spawns, n => n > 1);
    }

    [Fact]
    public void HurdleSlowsDownWhileBlockedByTheOneAhead()
    {
        Scenes.LevelScene l = OpenLevel(3);
        GameObject rear = FirstCarOnTheStreet(l);

        // Another car of the pool put just ahead in the same lane, as the manager spawns one.
        GameObject ahead = l.Hurdles.poolDictionary["Car"].First(c => !c.activeSelf);
        ahead.SetActive(true);
        ahead.transform.position = rear.transform.position + Vector3.right * 4f;
        ahead.transform.localEulerAngles = rear.transform.localEulerAngles;
        HurdleMovement move = ahead.GetComponent<HurdleMovement>();
        move.SpawnedObject();
        // Clearing canCheckForThisLane stops the front car from checking its own lane.
        move.canCheckForThisLane = false;

        float rearX = rear.transform.position.x, aheadX = ahead.transform.position.x;
        StandIn.Run(1.5f);
        // Over 1.5 s the rear car still moves, but by more than 0.5 units less than the car ahead,
        // and records that car as its hitObject.
        float rearMoved = rear.transform.position.x - rearX, aheadMoved = ahead.transform.position.x - aheadX;
        Assert.True(rearMoved > 0f);
        Assert.True(rearMoved < aheadMoved - 0.5f, rearMoved + " vs " + aheadMoved);
        Assert.Same(ahead, rear.GetComponent<HurdleMovement>().hitObject);
    }
}
