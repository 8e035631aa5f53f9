/*
 * These tests check the game's first start through the menu scene. A fresh player gets the
 * starting goods and settings once, and a second menu load grants nothing and keeps the first
 * manager instances. A start mark already saved before the first load blocks the grant.
 */
using UnityEngine;
using Xunit;

public class FirstStartTests : GameTest
{
    [Fact]
    public void FirstStartGivesTheStartingGoodsOnce()
    {
        // GameTest gives each test its own empty PlayerPrefs file, so this load is a first start.
        LoadScene(0);
        Assert.Equal(100, GameConstants.GetCoins());
        Assert.Equal(1, GameConstants.GetGoldenPunches());
        Assert.Equal(1, GameConstants.GetSpins());
        Assert.True(GameConstants.isVibrationEnabled() && GameConstants.isSoundEnabled() && GameConstants.isMusicEnabled());
        Assert.NotEqual(string.Empty, PlayerPrefs.GetString(GameConstants.saleTimeString));

        // A second load of the menu scene grants nothing again, and its copies of the kept
        // managers destroy themselves.
        EventManager events = EventManager.instance;
        PrefabsContainer prefabs = PrefabsContainer.instance;
        GameConstants.SetCoins(5, false);
        LoadScene(0);
        Assert.Equal(5, GameConstants.GetCoins());
        Assert.Equal(1, GameConstants.GetGoldenPunches());
        Assert.Same(events, EventManager.instance);
        Assert.Same(prefabs, PrefabsContainer.instance);
        // Once the kept instances are destroyed, finding none of these types proves the second
        // load left no duplicate behind.
        Object.DestroyImmediate(events.gameObject);
        Object.DestroyImmediate(prefabs.gameObject);
        Object.DestroyImmediate(AudioManager.instance.gameObject);
        Assert.Null(Object.FindObjectOfType<EventManager>());
        Assert.Null(Object.FindObjectOfType<PrefabsContainer>());
        Assert.Null(Object.FindObjectOfType<AudioManager>());
    }

    [Fact]
    public void AnyNonzeroStartMarkCountsAsStarted()
    {
        // A mark of 3 rather than 1 shows the check is for any nonzero value. Zero coins and spins
        // afterwards mean nothing was granted.
        PlayerPrefs.SetInt(GameConstants.gameStartedString, 3);
        LoadScene(0);
        Assert.Equal(0, GameConstants.GetCoins());
        Assert.Equal(0, GameConstants.GetSpins());
    }
}
