using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine and the game keep global state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the player anew: the engine cleared, its own empty PlayerPrefs file, the
/// game's static state as at launch, and the example's scenes registered. What the stand-ins print
/// is kept in Printed.
/// </summary>
public abstract class GameTest : IDisposable
{
    readonly string prefsFile = Path.GetTempFileName();
    readonly TextWriter console = Console.Out;
    readonly StringWriter printed = new StringWriter();

    protected string Printed { get { return printed.ToString(); } }

    protected GameTest()
    {
        StandIn.Reset();
        StandIn.PlayerPrefsFile(prefsFile);
        UnityEngine.Random.InitState(7);
        GameConstants.gameMode = GameConstants.GAMEMODE.DEFAULT;
        GameConstants.levelMode = GameConstants.LEVELMODE.DEFAULT;
        GameConstants.levelDifficulty = GameConstants.LevelDifficulty.Easy;
        GameConstants.selectedMenu = GameConstants.MENU.MAINMENU;
        GameConstants.currentLevel = GameConstants.sceneNumber = GameConstants.starsCollected = GameConstants.survivalLevelsCompleted = 0;
        GameConstants.isGoldenPunch = GameConstants.isGoldenPunchReleased = GameConstants.isSaveUsed = false;
        AdConstants.isRewardedAd = false;
        Console.SetOut(printed);
        Scenes.Register();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefsFile);
    }

    protected static void LoadScene(int index, float seconds = 1f)
    {
        SceneManager.LoadScene(index);
        StandIn.Run(seconds);
    }

    protected static int ActiveScene { get { return SceneManager.GetActiveScene().buildIndex; } }

    /// <summary>The menu, then level n opened from it as the main menu opens a level.</summary>
    protected static Scenes.LevelScene OpenLevel(int level)
    {
        LoadScene(0);
        Scenes.Menu.Main.OpenLevel(level);
        StandIn.Run(1.5f);
        Assert.Equal(level, ActiveScene);
        return Scenes.Level;
    }

    /// <summary>Runs frames until done, or until limit seconds have passed.</summary>
    protected static void RunUntil(Func<bool> done, float limit)
    {
        for (float t = 0f; t < limit && !done(); t += 1f / 30f) StandIn.Frame();
    }

    /// <summary>Waits for the arrow to point at an enemy, then taps Attack.</summary>
    protected static void AimAndTap(float limit = 10f)
    {
        for (float t = 0f; t < limit && !Player.ArrowOnEnemy(); t += 1f / 30f) StandIn.Frame();
        Assert.True(Player.ArrowOnEnemy(), "the arrow never pointed at an enemy");
        Player.Tap();
    }
}
