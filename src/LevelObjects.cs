/*
 * Editor-created asset holding one level style's name and sprites, which LevelSelectionListener
 * copies onto level buttons.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Level New", menuName = "Level")]
public class LevelObjects : ScriptableObject
{
    public string levelName;
    public Sprite levelBG;
    public Sprite levelSprite;
    [Space(5)]
    public Sprite starSprite;
    public Sprite starEmptySprite;
    [Space(5)]
    public Sprite levelLockedBG;
    public Sprite lockSprite;
}
