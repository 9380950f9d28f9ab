using System;

// A single "timelined" entry in an editor chart. It has a subdivision of the beat, so we can determine
// where exactly it is on the chart, and what type it is.
public class EditorNoteEntry
{
    public EditorNoteEntryType   Type;
    public int                   NoteIndex;

    public EditorNoteEntry()
    {
        // Type starts at Max rather than the first enum value, so a fresh entry is distinguishable
        // from one that has been given a real type.
        Type  = EditorNoteEntryType.Max;
    }

    /// <summary>
    /// Copies field by field so the editor can duplicate an entry without the copies sharing state.
    /// </summary>
    public EditorNoteEntry(EditorNoteEntry other)
    {
        Type        = other.Type;
        NoteIndex   = other.NoteIndex;
    }
}

public class EditorTempoEntry
{
    public float BPM;

    public EditorTempoEntry()
    {
        // A BPM of zero marks a tempo entry that has not been set yet.
        BPM = 0;
    }

    public EditorTempoEntry(EditorTempoEntry other)
    {
        BPM = other.BPM;
    }
}

public class EditorModeSwitchEntry
{
    public enum GameplayMode
    {
        Dance,
        PowerUp,
    }

    public GameplayMode Mode;

    public EditorModeSwitchEntry()
    {
        Mode = GameplayMode.Dance;
    }

    public EditorModeSwitchEntry( EditorModeSwitchEntry other )
    {
        Mode = other.Mode;
    }
};
