using System;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class LevelTests : GameTest
{
    // The aiming arrow's heading in degrees: 0 straight ahead, positive to the right.
    static float Yaw
    {
        get { Vector3 f = Scenes.Level.Arrow.transform.forward; return (float)(Math.Atan2(f.x, f.z) * 180.0 / Math.PI); }
    }

    // Waits for the sweeping arrow to point at the lightning (right of the enemies' lines), then taps.
    static void TapAtLightning()
    {
        for (float t = 0f; t < 10f && !(Yaw > 25f && Yaw < 30f); t += 1f / 30f) StandIn.Frame();
        Assert.InRange(Yaw, 25f, 30f);
        Player.Tap();
        StandIn.Run(0.5f);
    }

    static bool Playing(string sound)
    {
        return Array.Find(AudioManager.instance.mySounds, s => s.soundName == sound).source[0].isPlaying;
    }

    // Clicks the named button of a menu, as the player does.
    static void Click(Menu menu, string button)
    {
        Child(menu.transform, button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
    }

    static Transform Child(Transform parent, string name)
    {
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).Single(c => c.name == name);
    }

    // Job 17: level start.
    [Fact]
    public void LevelStartSetsPunchesEnemiesAndMusic()
    {
        Scenes.LevelScene l = OpenLevel(3);
        HudManager hud = l.Hud;
        int punches = GameConstants.punchesByMode[GameConstants.difficulties_Level[3]];
        Assert.Equal(punches, hud.totalPunches);
        Assert.Equal(punches.ToString(), hud.txtTotalPunches.text);
        Assert.Equal(l.Enemies.Length.ToString(), hud.txtEnemiesRemaining.text);
        Assert.Equal(GameConstants.GetGoldenPunches().ToString(), hud.goldenPunchesTxt.text);
        Assert.True(Playing("Gameplay"));
        Assert.False(Playing("MainMenu"));
        Assert.False(hud.levelCompleteText.activeSelf || hud.levelFailedText.activeSelf);
        Assert.False(hud.survivalLevelBG.activeSelf);

        // Survival from the main menu: the punches carried, not the difficulty's.
        LoadScene(0);
        Scenes.Menu.Main.PlaySurvivalMode();
        StandIn.Run(1.5f);
        hud = Scenes.Level.Hud;
        Assert.NotEqual(GameConstants.punchesByMode[(int)GameConstants.levelDifficulty], GameConstants.GetSurvivalPunches());
        Assert.Equal(GameConstants.GetSurvivalPunches().ToString(), hud.txtTotalPunches.text);
        Assert.True(hud.survivalLevelBG.activeSelf);
    }

    // Job 18: aim and throw.
    [Fact]
    public void TapThrowsAPooledPunchFromTheHandAtTheAimedPoint()
    {
        Scenes.LevelScene l = OpenLevel(1);
        float yaw = Yaw;
        StandIn.Run(0.3f);
        Assert.NotEqual(yaw, Yaw);
        int punches = l.Hud.totalPunches;
        PlayerAttackController attacker = PlayerAttackController.instance;
        GameObject[] pool = attacker.poolDictionary["Weapon"].ToArray();
        GameObject held = pool.Single(w => w.activeSelf);
        Transform hand = held.transform.parent;
        Assert.Equal("RightHand", hand.name);

        AimAndTap();
        StandIn.Frame();
        Assert.Equal("Attack", attacker.GetComponent<Animator>().CurrentState);
        Assert.Equal(punches, l.Hud.totalPunches);
        RunUntil(() => held.GetComponent<WeaponController>().isReleased, 0.5f);
        Vector3 from = held.transform.position;
        Assert.True(held.GetComponent<WeaponController>().isReleased);
        Assert.Null(held.transform.parent);
        Assert.True(Vector3.Distance(hand.position, from) < 0.5f, "thrown from the hand");
        Vector3 aim = l.Player.targetToThrowTo.position - from;
        aim.y = 0f;
        Assert.True(Vector3.Dot(held.GetComponent<Rigidbody>().velocity.normalized, aim.normalized) > 0.999f, "thrown at the aimed point");
        Assert.Equal((punches - 1).ToString(), l.Hud.txtTotalPunches.text);

        // The next punch comes into the hand from the pool.
        StandIn.Run(0.6f);
        GameObject next = pool.Single(w => w.activeSelf && w.transform.parent == hand);
        Assert.NotSame(held, next);
    }

    // Job 19: a punch kills the enemy it hits.
    [Fact]
    public void AHitEnemyDiesAndTheCountDrops()
    {
        Scenes.LevelScene l = OpenLevel(1);
        int enemies = l.Hud.totalEnemies;
        AimAndTap();
        RunUntil(() => l.Enemies.Any(e => e.isDead), 1f);
        StandIn.Run(0.3f);
        EnemyDeathManager dead = l.Enemies.Single(e => e.isDead);
        Assert.Equal("Death", dead.GetComponent<Animator>().CurrentState);
        Transform spine = Child(dead.transform, "Spine");
        Assert.Equal(1, spine.childCount);
        Assert.Equal(Scenes.HitEffect.name + "(Clone)", spine.GetChild(0).name);
        Assert.False(dead.GetComponent<BoxCollider>().enabled);
        Assert.True(dead.GetComponent<NavMeshAgent>().isStopped);
        Assert.Equal((enemies - 1).ToString(), l.Hud.txtEnemiesRemaining.text);
        Assert.Equal(2, Printed.Split("[vibrate] 55 ms").Length - 1);
    }

    // Job 20: win.
    [Fact]
    public void ClearingTheLevelWinsStarsCoinsAndTheNextLevel()
    {
        Scenes.LevelScene l = OpenLevel(1);
        HudManager hud = l.Hud;
        while (hud.totalEnemies > 0)
        {
            AimAndTap();
            StandIn.Run(1f);
        }
        Assert.True(hud.levelCompleteText.activeSelf);
        Assert.Equal("Celebrate", PlayerAttackController.instance.GetComponent<Animator>().CurrentState);
        StandIn.Run(3f);
        Assert.True(l.CompleteMenu.gameObject.activeSelf);
        int stars = GameConstants.LoadStars(0);
        Assert.InRange(stars, 1, 3);
        Assert.Equal(stars, l.Stars.starObjects.Count(s => s.activeSelf));
        int earned = int.Parse(l.Complete.coinsEarnedText.text);
        Assert.Equal(new[] { 40, 70, 100 }[stars - 1], earned);
        Assert.True(GameConstants.isItemUnlocked(GameConstants.levelString + 1));

        int coins = GameConstants.GetCoins();
        l.CollectButton.onClick.Invoke();
        Assert.Equal(coins + earned, GameConstants.GetCoins());
        Assert.True(l.DoubleButton.gameObject.activeSelf);
        l.DoubleButton.onClick.Invoke();
        StandIn.Run(0.5f);
        Assert.Equal(coins + 2 * earned, GameConstants.GetCoins());

        l.NextButton.onClick.Invoke();
        StandIn.Run(1.5f);
        Assert.Equal(2, ActiveScene);
        Assert.Equal(2, GameConstants.currentLevel);
        Assert.Equal(GameConstants.punchesByMode[GameConstants.difficulties_Level[2]], Scenes.Level.Hud.totalPunches);
    }

    // Job 21: lose with more than one enemy left.
    [Fact]
    public void MissingEveryPunchLosesToTheFailedMenu()
    {
        Scenes.LevelScene l = OpenLevel(4);
        HudManager hud = l.Hud;
        int enemies = hud.totalEnemies;
        while (hud.totalPunches > 0) TapAtLightning();
        RunUntil(() => hud.levelFailedText.activeSelf, 2.5f);
        Assert.Equal(enemies, hud.totalEnemies);
        Assert.True(hud.levelFailedText.activeSelf);
        Assert.Equal("Defeated", PlayerAttackController.instance.GetComponent<Animator>().CurrentState);
        StandIn.Run(2f);
        Assert.True(l.FailedMenu.gameObject.activeSelf);
        Assert.False(l.SaveMeMenu.gameObject.activeSelf);

        int coins = GameConstants.GetCoins();
        Click(l.FailedMenu, "FreeCoins");
        Assert.Equal(coins + l.Failed.coinsToAdd, GameConstants.GetCoins());

        Click(l.FailedMenu, "Restart");
        StandIn.Run(1.5f);
        Assert.NotSame(l.Hud, Scenes.Level.Hud);
        Assert.Equal(4, ActiveScene);
        Assert.Equal(GameConstants.punchesByMode[(int)GameConstants.levelDifficulty], Scenes.Level.Hud.totalPunches);
    }

    // Job 22: pause.
    [Fact]
    public void PauseStopsTimeUntilResumedOrEscaped()
    {
        Scenes.LevelScene l = OpenLevel(1);
        Assert.True(Playing("RotatingPunch"));
        l.Hud.pauseButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(l.PauseMenu.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(Playing("RotatingPunch"));
        float yaw = Yaw;
        StandIn.Run(0.5f);
        Assert.Equal(yaw, Yaw);

        Click(l.PauseMenu, "Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Playing("RotatingPunch"));
        Assert.True(l.HudMenu.gameObject.activeSelf);

        l.Hud.pauseButton.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        StandIn.HoldKey(KeyCode.Escape, true);
        StandIn.Frame();
        StandIn.HoldKey(KeyCode.Escape, false);
        Assert.Equal(1f, Time.timeScale);

        Click(l.PauseMenu, "Levels");
        StandIn.Run(1.5f);
        Assert.Equal(0, ActiveScene);
        Assert.True(Scenes.Menu.LevelMenu.gameObject.activeSelf);
    }

    // Opens the level, lets the punches left be `left` when the last enemy falls (as if the rest were
    // thrown), kills the enemies as landed punches do, and waits for the level complete menu.
    static Scenes.LevelScene Complete(int level, int left)
    {
        Scenes.LevelScene l = OpenLevel(level);
        foreach (EnemyDeathManager enemy in l.Enemies.Skip(1)) enemy.CallDeath();
        l.Hud.totalPunches = left;
        l.Enemies[0].CallDeath();
        StandIn.Run(3.5f);
        Assert.True(l.CompleteMenu.gameObject.activeSelf);
        return l;
    }

    static void AssertStarsAndCoins(Scenes.LevelScene l, int level, int stars, int coins)
    {
        Assert.Equal(stars, GameConstants.LoadStars(level - 1));
        Assert.Equal(stars, l.Stars.starObjects.Count(s => s.activeSelf));
        Assert.Equal(coins.ToString(), l.Complete.coinsEarnedText.text);
    }

    // Rule: stars and coins on level complete.
    [Fact]
    public void StarsAndCoinsFollowPunchesLeftDifficultyAndEnemies()
    {
        // Level 2, easy, 2 enemies, no punch left: 0 stars clamped up to 1, no bonus.
        AssertStarsAndCoins(Complete(2, 0), 2, 1, 40);
        // Level 1, medium, 2 enemies, no punch left: 1 (difficulty) + 1 (difficulty bonus).
        AssertStarsAndCoins(Complete(1, 0), 1, 2, 70);
        // Level 13, hard, 2 enemies, no punch left: 2 (difficulty) + 1 (difficulty bonus).
        AssertStarsAndCoins(Complete(13, 0), 13, 3, 100);
        // Level 3, medium, 3 enemies, no punch left: 1 + 1 bonus + 1 for the third enemy.
        AssertStarsAndCoins(Complete(3, 0), 3, 3, 100);
        // Level 1 again with all 4 punches left: 5 clamped to 3, beats the stored 2.
        AssertStarsAndCoins(Complete(1, 4), 1, 3, 100);
        // Level 1 again with no punch left: 2 is worse than the stored 3, which stays; the coins
        // are still those of 2 stars.
        Scenes.LevelScene l = Complete(1, 0);
        Assert.Equal(3, GameConstants.LoadStars(0));
        Assert.Equal(3, l.Stars.starObjects.Count(s => s.activeSelf));
        Assert.Equal("70", l.Complete.coinsEarnedText.text);
    }

    // Level 13 (two enemies, three punches): one enemy shot, the other punches thrown at the lightning.
    static Scenes.LevelScene LoseWithOneEnemyLeft()
    {
        Scenes.LevelScene l = OpenLevel(13);
        AimAndTap();
        StandIn.Run(1f);
        Assert.Equal(1, l.Hud.totalEnemies);
        while (l.Hud.totalPunches > 0) TapAtLightning();
        RunUntil(() => l.Hud.levelFailedText.activeSelf, 2.5f);
        Assert.True(l.Hud.levelFailedText.activeSelf);
        return l;
    }

    // Rule: the save-me screen.
    [Fact]
    public void SaveMeComesOnceWithOneEnemyLeft()
    {
        Scenes.LevelScene l = LoseWithOneEnemyLeft();
        StandIn.Run(2f);
        Assert.True(l.SaveMeMenu.gameObject.activeSelf);
        Assert.False(l.FailedMenu.gameObject.activeSelf);
        Assert.False(l.Hud.levelFailedText.activeSelf);

        // The video gives one more punch and the level plays on.
        Click(l.SaveMeMenu, "WatchVideo");
        StandIn.Frame();
        Assert.True(l.HudMenu.gameObject.activeSelf && l.Hud.container.activeSelf);
        Assert.Equal("1", l.Hud.txtTotalPunches.text);
        TapAtLightning();
        Assert.Equal(0, l.Hud.totalPunches);
        StandIn.Run(4f);
        Assert.True(l.FailedMenu.gameObject.activeSelf);
        Assert.False(l.SaveMeMenu.gameObject.activeSelf);
        // The failed menu's coins video pays coins only; the save is not given again.
        Click(l.FailedMenu, "FreeCoins");
        StandIn.Frame();
        Assert.Equal(0, l.Hud.totalPunches);
        Assert.True(l.FailedMenu.gameObject.activeSelf);

        // Played again from the menu, the fill runs out into the failed menu.
        l = LoseWithOneEnemyLeft();
        StandIn.Run(2f);
        Assert.True(l.SaveMeMenu.gameObject.activeSelf);
        StandIn.Run(3.2f);
        Assert.Equal(1f, l.SaveMe.fillArea.fillAmount);
        Assert.True(l.FailedMenu.gameObject.activeSelf);
        Assert.False(l.SaveMeMenu.gameObject.activeSelf);

        // In a survival run with levels cleared, a skipped video leads to the run's reward.
        GameConstants.levelMode = GameConstants.LEVELMODE.SURVIVAL;
        GameConstants.survivalLevelsCompleted = 2;
        l = LoseWithOneEnemyLeft();
        StandIn.Run(2f);
        StandIn.AdResult = UnityEngine.Advertisements.ShowResult.Skipped;
        Click(l.SaveMeMenu, "WatchVideo");
        StandIn.Frame();
        Assert.True(l.CompleteMenu.gameObject.activeSelf);
        Assert.Equal("2", l.Complete.levelsCompletedText.text);
    }

    // A punch placed just short of the target and thrown at it (straight ahead unless told).
    static GameObject Throw(Vector3 target, float from = 1.5f, GameObject prefab = null, Vector3? direction = null)
    {
        GameObject punch = UnityEngine.Object.Instantiate(prefab ?? Scenes.Weapons[0]);
        Vector3 way = direction ?? Vector3.forward;
        punch.transform.position = target - way * from;
        Rigidbody body = punch.GetComponent<Rigidbody>();
        body.useGravity = false;
        body.velocity = way * 20f;
        return punch;
    }

    // Rule: a golden punch that only knocks the sign loose flies on in slow motion, which ends once
    // it is gone; a side punch shown again by a later split kills again.
    [Fact]
    public void GoldenPunchSlowMotionEndsWhenItIsGoneAndSidePunchesHitAnewEachSplit()
    {
        GameConstants.GoldenPunchUsed();
        Scenes.LevelScene l = OpenLevel(3);
        l.Lightning.SetActive(false);
        GameObject golden = Throw(l.Sign.transform.position, prefab: Scenes.GoldenPunch, direction: Vector3.right);
        golden.GetComponent<WeaponController>().ReleasedThisWeapon();
        Assert.Equal(0.7f, Time.timeScale);
        StandIn.Run(0.3f);
        Assert.Null(l.Sign.transform.parent);
        Assert.True(golden.activeSelf);
        StandIn.Run(3.5f);
        Assert.False(golden.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        GameObject side = Throw(l.Enemies[0].transform.position + Vector3.up, prefab: Scenes.GoldenPunch.transform.GetChild(2).gameObject);
        StandIn.Run(0.3f);
        Assert.True(l.Enemies[0].isDead);
        Assert.False(side.activeSelf);
        side.SetActive(true);
        side.transform.position = l.Enemies[1].transform.position + Vector3.up - Vector3.forward * 1.5f;
        side.GetComponent<Rigidbody>().velocity = Vector3.forward * 20f;
        StandIn.Run(0.3f);
        Assert.True(l.Enemies[1].isDead);
        Assert.False(side.activeSelf);
    }

    // Rule: the previous level opens with its own enemies.
    [Fact]
    public void PreviousLevelOpensWithItsOwnEnemies()
    {
        Scenes.LevelScene l = OpenLevel(3);
        l.Hud.PreviousLevel();
        StandIn.Run(1f);
        Assert.Equal(2, ActiveScene);
        Assert.Equal(GameConstants.levelEnemies[1], Scenes.Level.Hud.totalEnemies);
    }

    // Rule: what a punch does to what it hits.
    [Fact]
    public void HitsKillOnceStopAtLightningKnockTheSignLooseDownABirdAndSidePunchesKill()
    {
        Scenes.LevelScene l = OpenLevel(2);
        EnemyDeathManager enemy = l.Enemies[0];
        int deaths = 0;
        EventManager.StartListening(EventManager.instance.enemyDestroyedEvent, () => deaths++);
        Vector3 body = enemy.transform.position + Vector3.up;
        GameObject first = Throw(body), second = Throw(body, 3f);
        StandIn.Run(0.5f);
        Assert.True(enemy.isDead);
        Assert.False(first.activeSelf);
        Assert.True(second.activeSelf && second.transform.position.z > body.z + 1f, "the second punch flies through");
        Assert.Equal(l.Enemies.Length - 1, l.Hud.totalEnemies);
        Assert.Equal(1, deaths);

        Vector3 lightning = l.Lightning.transform.position;
        GameObject stopped = Throw(lightning);
        StandIn.Run(0.3f);
        Assert.False(stopped.activeSelf);
        Assert.True(stopped.transform.position.z < lightning.z);

        Transform post = l.Sign.transform.parent;
        GameObject onward = Throw(l.Sign.transform.position);
        StandIn.Run(0.3f);
        Assert.Null(l.Sign.transform.parent);
        Assert.NotNull(post);
        Assert.True(onward.activeSelf && onward.transform.position.z > l.Sign.transform.position.z + 1f, "the punch flies on");

        HurdleMovement bird = null;
        RunUntil(() => (bird = UnityEngine.Object.FindObjectOfType<HurdleMovement>()) != null, 5f);
        Assert.Equal("Bird", bird.tag);
        Throw(bird.transform.position);
        StandIn.Run(0.3f);
        Assert.Equal("Death", bird.transform.GetChild(0).GetComponent<Animator>().CurrentState);
        Assert.False(bird.GetComponent<BoxCollider>().enabled);

        // A golden punch's side punch kills what it hits too.
        EnemyDeathManager other = l.Enemies[1];
        GameObject side = Throw(other.transform.position + Vector3.up, prefab: Scenes.GoldenPunch.transform.GetChild(2).gameObject);
        StandIn.Run(0.3f);
        Assert.True(other.isDead);
        Assert.False(side.activeSelf);
        Assert.Equal(2, deaths);
    }

    // Rule: a tap with no punch left.
    [Fact]
    public void NoPunchLeftTapSaysSo()
    {
        Scenes.LevelScene l = OpenLevel(4);
        while (l.Hud.totalPunches > 0) TapAtLightning();
        StandIn.Run(0.5f);
        WeaponController held = PlayerAttackController.instance.poolDictionary["Weapon"].Single(w => w.activeSelf).GetComponent<WeaponController>();
        Player.Tap();
        StandIn.Run(0.3f);
        Assert.Equal("You don't have any punch left", l.Hud.txtPunchesMsg.text);
        Assert.False(held.isReleased, "no punch thrown");
        StandIn.Run(2.6f);
        Assert.Equal(string.Empty, l.Hud.txtPunchesMsg.text);
    }
}
