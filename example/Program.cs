// The start: one short playthrough on the stand-in engine, printing what a player would see. The
// saved game is kept in game.prefs in the folder it is started from; deleting it starts a new game.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Each narrated step becomes one console line that starts with "&gt;&gt;". PlayLevel receives
    /// this method as its say callback and indents its own lines by two more spaces.
    /// </summary>
    static void Say(string text) { Console.WriteLine(">> " + text); }

    // Exits with 1 when the playthrough could not be played to its end.
    public static int Main()
    {
        // The prefs file is set first, before the scenes are registered and the first one is
        // loaded.
        StandIn.PlayerPrefsFile(Path.Combine(Directory.GetCurrentDirectory(), "game.prefs"));
        // This must run before LoadScene: Register fills the build list, and BuildMenu is its
        // first entry, so index 0 is the menu.
        Scenes.Register();
        SceneManager.LoadScene(0);
        StandIn.Run(3f);
        // Scenes.Menu is assigned only when BuildMenu runs, so it is read after loading, never
        // before.
        Scenes.MenuScene menu = Scenes.Menu;
        Say("Main menu: coins " + menu.Header.coinsText.text + ", golden punches " + menu.Header.goldenPunchesTxt.text + ", spins " + GameConstants.GetSpins());

        Say("Tap Play");
        menu.Main.CheckForTutorial();
        StandIn.Run(1.5f);
        // Register puts the tutorial last, at index 25 of 26 (menu 0, levels 1 to 24). Being on
        // that index after Play therefore means CheckForTutorial sent the player to the tutorial
        // instead of a numbered level.
        if (SceneManager.GetActiveScene().buildIndex == SceneManager.sceneCountInBuildSettings - 1)
        {
            Say("The tutorial opens");
            // The tutorial gets one try only: losing it ends the run with exit code 1.
            if (!Player.PlayLevel(Say)) return 1;
            Say("Tap Next");
            Scenes.Level.NextButton.onClick.Invoke();
            StandIn.Run(1.5f);
        }
        // The level is read after the tutorial branch, so it names the level actually being
        // opened.
        int level = GameConstants.currentLevel;
        Say("Level " + level + " opens: " + Scenes.Level.Hud.txtEnemiesRemaining.text + " enemies, " + Scenes.Level.Hud.txtTotalPunches.text + " punches");
        bool won = false;
        // Up to three tries. After each loss the level is restarted, and the next PlayLevel call
        // reads Scenes.Level again, which BuildLevel reassigns whenever a level scene is built.
        for (int attempt = 0; attempt < 3 && !won; attempt++)
        {
            won = Player.PlayLevel(Say);
            if (!won)
            {
                Say("Tap Restart");
                Scenes.Level.Failed.RestartLevel();
                StandIn.Run(1.5f);
            }
        }
        if (!won) return 1;

        // Kept in a local so the buttons below are reached through the level that was just won.
        Scenes.LevelScene scene = Scenes.Level;
        Say("Tap Collect");
        scene.CollectButton.onClick.Invoke();
        StandIn.Run(3f);
        Say("Double-up button shown: " + scene.DoubleButton.gameObject.activeSelf + "; tap it and watch the video");
        scene.DoubleButton.onClick.Invoke();
        StandIn.Run(30f);
        Say("Header coins: " + scene.Header.coinsText.text + " (saved " + GameConstants.GetCoins() + ")");

        Say("Tap Home");
        scene.HomeButton.onClick.Invoke();
        StandIn.Run(2f);
        // BuildMenu makes a new MenuScene on every build, so the reference from the start is stale
        // after going Home.
        menu = Scenes.Menu;
        Say("Tap Levels");
        menu.Zui.OpenMenu(menu.LevelMenu);
        StandIn.Run(1f);
        // At least three buttons are listed, and two past the level just played: level 5 lists 7.
        // Take stops at the 24 buttons there are.
        foreach (GameObject button in menu.LevelSelection.levels.Take(Math.Max(3, level + 2)))
        {
            LevelData data = button.GetComponent<LevelData>();
            // A button counts as locked when its LockedBG image is active. Open levels report how
            // many of their three star images are active, and "latest" marks the button whose
            // background uses the shared selectedSprite.
            bool locked = data.levelLockedBG.gameObject.activeSelf;
            Say("  Level " + button.name + ": " + (locked ? "locked" : "open, " + data.levelStars.Count(s => s.gameObject.activeSelf) + " of 3 stars")
                + (data.levelBG.sprite == menu.LevelSelection.selectedSprite ? " (latest)" : ""));
        }
        Say("End of the playthrough; run again to go on with the saved game.");
        return 0;
    }
}

// Plays as a person would: taps Attack when the aiming arrow points at an enemy.
public static class Player
{
    public static bool ArrowOnEnemy()
    {
        Transform arrow = Scenes.Level.Arrow.transform;
        // Casts 30 units along the arrow's forward direction and checks only the first collider
        // hit. Enemies stand 8 units out, so a vehicle, the sign or the lightning in the way makes
        // this false.
        return Physics.Raycast(new Ray(arrow.position, arrow.forward), out RaycastHit hit, 30f) && hit.transform.tag == "Enemy";
    }

    /// <summary>
    /// The Attack button's listeners, wired in BuildLevel, call HudManager.Attack and then trigger
    /// the "Attack" event.
    /// </summary>
    public static void Tap() { Scenes.Level.AttackButton.onClick.Invoke(); }

    // Plays the level loaded until it is won (true) or lost (false).
    public static bool PlayLevel(Action<string> say, float limit = 90f)
    {
        // Read once per call; a restart happens outside this method, and the next call reads the
        // new scene.
        Scenes.LevelScene l = Scenes.Level;
        HudManager hud = l.Hud;
        bool tutorial = GameConstants.gameMode == GameConstants.GAMEMODE.TUTORIAL;
        // Every HUD line built below contains " enemies, ", so it never equals this start value
        // and the first state is always printed.
        string seen = "";
        // Starting at 1 means the first tap waits about seven frames (1 + 7/30 ≈ 1.23 > 1.2)
        // instead of a full 1.2 seconds.
        float sinceTap = 1f;
        // Time is counted in fixed 1/30-second frames, so the default 90-second limit is 2700
        // passes.
        for (float t = 0f; t < limit; t += 1f / 30f)
        {
            string now = hud.txtEnemiesRemaining.text + " enemies, " + hud.txtTotalPunches.text + " punches";
            if (now != seen) say("  " + now);
            seen = now;
            // Completion is checked before failure. The extra half second lets the star and coin
            // texts settle before they are read.
            if (l.CompleteMenu.gameObject.activeSelf)
            {
                StandIn.Run(0.5f);
                say("Level complete: " + l.Stars.starObjects.Count(s => s.activeSelf) + " stars, " + l.Complete.coinsEarnedText.text + " coins earned");
                return true;
            }
            if (l.FailedMenu.gameObject.activeSelf || l.SaveMeMenu.gameObject.activeSelf)
            {
                say("Try again: the level is lost");
                // The Save-me screen gets 4 seconds and the failed screen half a second before
                // control returns to the caller.
                StandIn.Run(l.SaveMeMenu.gameObject.activeSelf ? 4f : 0.5f);
                return false;
            }
            // In tutorial mode a tap is made only while the "TapHere" hint is active in the
            // hierarchy. In other modes there is no such gate.
            bool allowed = !tutorial || hud.tutorialTap.activeInHierarchy;
            // A tap needs four things: more than 1.2 seconds since the last tap, the gate above,
            // punches left and the arrow on an enemy.
            if (sinceTap > 1.2f && allowed && hud.totalPunches > 0 && ArrowOnEnemy())
            {
                say("  Tap Attack");
                Tap();
                sinceTap = 0f;
            }
            StandIn.Frame();
            sinceTap += 1f / 30f;
        }
        // Running out of time counts as a loss for the caller.
        say("The level did not end in time");
        return false;
    }
}
