/*
 * A tap note that also carries a level, from LevelOne to MaxLevel.
 */
using UnityEngine;
using UnityEngine.UI;

public class EpicNote : TapNote
{
    public enum Level
    {
        LevelOne,
        LevelTwo,
        LevelThree,
        MaxLevel
    }

    public Level NoteLevel;
}
