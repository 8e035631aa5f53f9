/*
 * Holds game-wide static state and level tables, and wraps PlayerPrefs reads and writes for
 * progress, coins, settings, golden punches, spin timers and survival mode. Many setters write a
 * key and then call PlayerPrefs.Save. Coin and golden punch changes also push the new value to
 * HeaderMenuListener and HudManager when those instances exist. Sound, music and vibration store 2
 * for on and 0 for off, and a missing key reads as off. Static fields such as currentLevel,
 * gameMode and the golden punch flags live only in memory and start from their initial values on
 * each launch.
 */
using UnityEngine;
using System;
using TMPro;

public class GameConstants
{

    public enum REWARDSTATE { EXTRA_LIFE = 0,FREE_COINS,NO_VIDEO,EXTRA_SPIN };
    public enum MENU { MAINMENU = 0, LEVELMENU = 1,PLAYERSELECTIONMENU = 2 };

    public enum GAMEMODE { DEFAULT = 0, TUTORIAL = 1 };
    public enum LEVELMODE { DEFAULT = 0, SURVIVAL = 1 };

    public enum LevelDifficulty { Easy = 0, Medium = 1, Hard = 2 }


    public static int sceneNumber;
    public static int currentLevel;
    public static int levelStartIndex = 1;
    public static int MaximumLevelPlayed;
    public static int initialMaximumLevelPlayed;
    public static int MaximumSurvivalLevelPlayed;
    public static int initialMaximumSurvivalLevelPlayed;

    public static int starsCollected = 0;

    public static int survivalLevelsCompleted = 0;

    //Each index in those two arrays will correspond to one level
    public static int[] levelEnemies = new int[]
{
    2,2,3,3,2,3,3,3,3,3,3,3,2,3,3,3,3,3,2,3,3,2,3,3,3,3
};
    /// <summary>
    /// Holds 26 entries, the same count as levelEnemies, with values ranging from 0 to 3.
    /// </summary>
    public static int[] difficulties_Level = new int[] {
    0, 1, 0, 1, 2,1,1,2,2,1,1,2,2,2,3,1,2,1,2,2,2,2,2,2,2,2
    };

    /// <summary>
    /// Eleven entries: 50, 100, then 1 through 9.
    /// </summary>
    public static int[] SurvivalReward = new int[] { 50, 100, 1, 2, 3, 4, 5,6,7,8,9 };

    /// <summary>
    /// Thirty prices: the first 12 rise from 100 to 2000 and the remaining 18 are all 100.
    /// </summary>
    public static int[] playerPrice = new int[] { 100,200,200,400,450,600,850,900,1150,1200,1600,2000,
    100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100,100};

    public static int[] punchesByMode = new int[] { 5, 4, 3 };

    public static bool isGoldenPunch = false;
    public static bool isGoldenPunchReleased = false;
    public static bool isSaveUsed = false;

    public static string levelString = "Level_";
    public static string levelStars = "LevelStars_";
    public static string coinsString = "Coins_";
    public static string playerString = "Player_";
    public static string soundString = "Sound";
    public static string musicString = "Music";
    public static string vibrationString = "Vibrate";
    public static string tutorialString = "Tutorial";
    public static string goldenPunchString = "GoldenPunch";
    public static string GPTutorialString = "GoldenPunchUsed";
    public static string saleTimeString = "SaleTime";
    public static string spinString = "Spin";
    public static string spinTimeString = "SpinTime";
    public static string spinHoursString = "SpinHours";
    public static string gameStartedString = "Game Started";
    public static string survivalPunchesString = "Survival Punches";
    public static string survivalLevelsString = "Survived Levels";
    public static string survivalMaxLevelsString = "Maximum Survived Levels";

    public static GAMEMODE gameMode;
    public static LEVELMODE levelMode;
    public static LevelDifficulty levelDifficulty;

    public static MENU selectedMenu;

    public static REWARDSTATE rewardState;

    public static void InitializeNecessaryVariable()
    {
        starsCollected = 0;
    }


    public static bool IsGameStartedForFirstTime()
    {
        // True while the marker key is missing or 0; GameStartedForFirstTime writes 5, so any
        // nonzero value ends the first-run state.
        return (PlayerPrefs.GetInt(gameStartedString, 0) == 0);
    }

    public static void GameStartedForFirstTime()
    {
        PlayerPrefs.SetInt(gameStartedString, 5);

        PlayerPrefs.Save();
    }

    public static void UnlockItem(string key)
    {
        PlayerPrefs.SetInt(key, 1);
        
        PlayerPrefs.Save();
    }

    public static bool isItemUnlocked(string key)
    {
        // Only an exact 1 counts as unlocked; a missing key reads as 0 and LockItem writes 0.
        if (PlayerPrefs.GetInt(key, 0) == 1)
        {
            return true;
        }
        return false;
    }

    public static void LockItem(string key)
    {
        PlayerPrefs.SetInt(key, 0);
        
        PlayerPrefs.Save();
    }

    public static void SaveStars(int level, int stars)
    {
        // The level number is appended to the prefix, so SaveStars(3, 2) stores 2 under
        // "LevelStars_3".
        PlayerPrefs.SetInt(levelStars + level, stars);
        
        PlayerPrefs.Save();
    }

    public static int LoadStars(int level)
    {
        return PlayerPrefs.GetInt(levelStars + level, 0);
    }

    public static void SetCoins(int coins, bool useSpeed)
    {
        PlayerPrefs.SetInt(coinsString, coins);
        
        PlayerPrefs.Save();

        // The coin value is saved even when no header exists; the display is updated only if
        // HeaderMenuListener.instance is set.
        if(HeaderMenuListener.instance)
        {
            // useSpeed picks which UpdateCoins overload the header receives.
            if(!useSpeed)
            {
                HeaderMenuListener.instance.UpdateCoins(coins);
            }
            else
            {
                HeaderMenuListener.instance.UpdateCoins(coins, useSpeed);
            }

        }
    }

    public static void DeductCoins(int coinsToDeduct)
    {
        var coins = GetCoins();

        // No floor is applied, so 30 coins minus 50 stores -20; the header update always takes the
        // useSpeed path.
        var reduced = coins - coinsToDeduct;

        SetCoins(reduced, true);
    }

    public static int GetCoins()
    {
        // Reads 0 when coins were never set.
        return PlayerPrefs.GetInt(coinsString);
    }

    public static void SetSelectedPlayer(int player)
    {
        PlayerPrefs.SetInt(playerString, player);
        
        PlayerPrefs.Save();
    }

    public static int GetSelectedPlayer()
    {
        return PlayerPrefs.GetInt(playerString);
    }



    public static void Enable_Sound()
    {
        PlayerPrefs.SetInt(soundString, 2);
        
        PlayerPrefs.Save();
    }

    public static void Disable_Sound()
    {
        PlayerPrefs.SetInt(soundString, 0);
        
        PlayerPrefs.Save();
    }

    public static bool isSoundEnabled()
    {
        // Any stored value other than 2 reads as disabled; the music and vibration checks below
        // follow the same rule.
        if (PlayerPrefs.GetInt(soundString, 0) == 2)
            return true;
        else
            return false;
    }


    public static void Enable_Music()
    {
        PlayerPrefs.SetInt(musicString, 2);
        
        PlayerPrefs.Save();
    }

    public static void Disable_Music()
    {
        PlayerPrefs.SetInt(musicString, 0);
        
        PlayerPrefs.Save();
    }

    public static bool isMusicEnabled()
    {
        if (PlayerPrefs.GetInt(musicString, 0) == 2)
            return true;
        else
            return false;
    }

    public static void Enable_Vibration()
    {
        PlayerPrefs.SetInt(vibrationString, 2);
        
        PlayerPrefs.Save();
    }

    public static void Disable_Vibration()
    {
        PlayerPrefs.SetInt(vibrationString, 0);
        
        PlayerPrefs.Save();
    }

    public static bool isVibrationEnabled()
    {
        if (PlayerPrefs.GetInt(vibrationString, 0) == 2)
            return true;
        else
            return false;
    }


    public static void AddGoldenPunches(int punches)
    {
        // Adds to the stored count rather than replacing it: with 2 stored, AddGoldenPunches(1)
        // stores 3.
        punches += GetGoldenPunches();
        PlayerPrefs.SetInt(goldenPunchString, punches);
        PlayerPrefs.Save();
        if (HeaderMenuListener.instance)
        {
            HeaderMenuListener.instance.UpdateGoldenPunches();
        }
        if (HudManager.instance)
        {
            // The HUD fields are set directly here, whereas ReduceGoldenPunch calls
            // HudManager.UpdateGoldenPunches instead.
            HudManager.instance.totalGoldenPunches = GetGoldenPunches();
            HudManager.instance.goldenPunchesTxt.text = GetGoldenPunches().ToString();
        }
    }

    public static void ReduceGoldenPunch()
    {
        var gpunches = GetGoldenPunches();

        // No floor is applied, so calling this with 0 stored writes -1.
        var refinedPunches = gpunches - 1;

        PlayerPrefs.SetInt(goldenPunchString, refinedPunches);

        PlayerPrefs.Save();

        if (HeaderMenuListener.instance)
        {
            HeaderMenuListener.instance.UpdateGoldenPunches();
           
        }

        if (HudManager.instance)
        {
            HudManager.instance.UpdateGoldenPunches();
           
        }
    }

    public static int GetGoldenPunches()
    {
        return PlayerPrefs.GetInt(goldenPunchString);
    }

    public static void GoldenPunchUsed()
    {
        PlayerPrefs.SetInt(GPTutorialString, 1);
    }

    public static bool IsGoldenPunchUsed()
    {
        return (PlayerPrefs.GetInt(GPTutorialString) == 1) ? true : false;
    }

    public static void SaveSaletime(DateTime nexttime)
    {
        // Convert.ToString formats with the current culture, so code that reads this string back
        // must parse it under the same culture.
        string temp = Convert.ToString(nexttime);
        PlayerPrefs.SetString(saleTimeString,temp);
    }

    public static void SetNextSaleTime()
    {
        var passdate = System.DateTime.Now.AddHours(4);

        SaveSaletime(passdate);
    }



    public static void SaveSpintime(DateTime nexttime)
    {
        string temp = Convert.ToString(nexttime);
        PlayerPrefs.SetString(spinTimeString, temp);
    }

    public static void SetNextSpinTime()
    {
        var hours = 0;
        hours = GetSpinHours();

        // SpinHours is stored and grows by one per call, so successive calls set the next spin 1,
        // then 2, then 3 hours ahead.
        hours++;

        var passdate = System.DateTime.Now.AddHours(hours);

        SaveSpintime(passdate);

        SetSpinHours(hours);
    }

    public static string GetSpinTime()
    {
        return PlayerPrefs.GetString(spinTimeString);
    }

    static int GetSpinHours()
    {
        return PlayerPrefs.GetInt(spinHoursString,0);
    }

    static void SetSpinHours(int hours)
    {
        PlayerPrefs.SetInt(spinHoursString, hours);
    }

    public static int GetSpins()
    {
        return PlayerPrefs.GetInt(spinString);
    }

    public static bool IsSpinAllowed()
    {
        // True when one or more spins are stored; a missing key reads as 0 and blocks spinning.
        return PlayerPrefs.GetInt(spinString) >= 1;
    }

    public static void SetSpin(int spins)
    {
        PlayerPrefs.SetInt(spinString, spins);

        PlayerPrefs.Save();
    }

    public static void PauseGame()
    {
        // A time scale of 0 stops scaled time and WaitForSeconds, while Update and unscaled time
        // keep running.
        Time.timeScale = 0;
    }


    public static void UnPause()
    {
        Time.timeScale = 1;
    }

    public static void SaveSurvivalPunches(int punches)
    {
        PlayerPrefs.SetInt(survivalPunchesString, punches);

        PlayerPrefs.Save();
    }

    public static int GetSurvivalPunches()
    {
        return PlayerPrefs.GetInt(survivalPunchesString);
    }

    public static void SaveSurvivedLevels()
    {
        // Writes the in-memory survivalLevelsCompleted, which callers set before calling, and then
        // raises the stored maximum if needed.
        PlayerPrefs.SetInt(survivalLevelsString, survivalLevelsCompleted);

        PlayerPrefs.Save();

        SaveMaxSurvivedLevels(survivalLevelsCompleted);
    }

    public static int GetSurvivedLevels()
    {
        return PlayerPrefs.GetInt(survivalLevelsString,0);
    }

    public static void SaveMaxSurvivedLevels(int maxLevel)
    {
      

        int prevL = GetMaxSurvivedLevels();

        // Only a larger value replaces the best: with 4 stored, passing 3 keeps 4 and passing 6
        // stores 6.
        if(prevL < maxLevel)
        {
            PlayerPrefs.SetInt(survivalMaxLevelsString, maxLevel);

            PlayerPrefs.Save();
        }

       
    }

    public static int GetMaxSurvivedLevels()
    {
        return PlayerPrefs.GetInt(survivalMaxLevelsString, 0);
    }

    public static void ResetSurvivalMode()
    {
            // Resets punches to 3 and the level count to 0; the stored maximum is kept, because 0
            // never exceeds it.
            SaveSurvivalPunches(3);
            survivalLevelsCompleted = 0;
            SaveSurvivedLevels();
    }


    public static void saveMaximumLevelPlayed(int num)
    {
        // These progress keys are written as inline literals rather than through the string fields
        // above, and they are stored without calling Save.
        PlayerPrefs.SetInt("MaximumLevelPlayed", num);
    }

    public static int getMaximumLevelPlayed()
    {
        int num = PlayerPrefs.GetInt("MaximumLevelPlayed", 0);
        return num;
    }

    public static void saveinitialMaximumLevelPlayed(int num)
    {
        PlayerPrefs.SetInt("initialMaximumLevelPlayed "  , num);
    }

    public static int getinitialMaximumLevelPlayed()
    {
        int num = PlayerPrefs.GetInt("initialMaximumLevelPlayed ", 0);
        return num;
    }

    // survival mode

    public static void saveMaximumSurvivalLevelPlayed(int num)
    {
        PlayerPrefs.SetInt("MaximumSurvivalLevelPlayed", num);
    }

    public static int getMaximumSurvivalLevelPlayed()
    {
        int num = PlayerPrefs.GetInt("MaximumSurvivalLevelPlayed", 0);
        return num;
    }

    public static void saveinitialMaximumSurvivalLevelPlayed(int num)
    {
        PlayerPrefs.SetInt("initialMaximumSurvivalLevelPlayed "  , num);
    }

    public static int getinitialMaximumSurvivalLevelPlayed()
    {
        int num = PlayerPrefs.GetInt("initialMaximumSurvivalLevelPlayed ", 0);
        return num;
    }
}
