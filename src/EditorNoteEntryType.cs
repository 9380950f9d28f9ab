/// <summary>What a chart editor entry on the timeline is: a note, a tempo change or a mode switch.</summary>
public enum EditorNoteEntryType
{
    Note,
    Tempo,
    ModeSwitch,
    Max
}
