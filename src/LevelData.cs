/*
 * On enable, shows a level button's locked background unless the level before it is unlocked,
 * taking the level number from the game object's name.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelData : MonoBehaviour
{
    public GameObject levelName;
    public Image levelBG;
    public Image levelImage;
    public TextMeshProUGUI levelNumber;
    public Image[] levelStars;
    public Image[] levelEmptyStars;

    [Space(10)]
    [Header("Locked Content")]
    [Space(5)]
    public Image levelLockedBG;
    public Image lockImage;


    private void OnEnable()
    {
        string currentLevel = gameObject.name;

        // int.Parse throws if the name isn't a number; a name of "5" checks key levelString + 4.
        int currLevel = int.Parse(currentLevel);
        if (currLevel <= 1)
        {
            // Levels 1 and below keep whatever lock state they already have.
            return;
        }

        bool isUnlocked = GameConstants.isItemUnlocked(GameConstants.levelString + (currLevel - 1));
        levelLockedBG.gameObject.SetActive(!isUnlocked);

    }
}
