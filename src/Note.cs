/*
 * Serializable chart data for one note: its index, kind, start and end times, flick direction and
 * double flag. The copy constructor duplicates all six fields.
 */
using UnityEngine;

[System.Serializable]
public class Note
{
    /// <summary>
    /// FlickNote uses the values 0 to 3 as image indices; None is 4.
    /// </summary>
    public enum Direction
    {
        Left = 0,
        Right,
        Up,
        Down,
        None,
    };

    public enum Type
    {
        Tap = 0,
        Hold,
        FlickHoriz,
        FlickVert,
        Wobble,
        GoldCoin,
        ModeSwitch,
    };

    public uint NoteIndex;
    public Type NoteType;
    public float StartTime;
    public float EndTime;
    public Direction FlickDirection;
    public bool DoubleNote;

    public Note()
    {
    }

    public Note(Note other)
    {
        this.NoteIndex = other.NoteIndex;
        this.NoteType = other.NoteType;
        this.StartTime = other.StartTime;
        this.EndTime = other.EndTime;
        this.FlickDirection = other.FlickDirection;
        this.DoubleNote = other.DoubleNote;
    }
}
