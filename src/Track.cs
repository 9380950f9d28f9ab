using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The match's chart and clock. The chart of the chosen difficulty comes from the track's content (TSV:
/// one note a row, Note's fields as columns); the clock runs in game time from Play, so it stops while
/// the game is paused, and is read with the device's audio calibration applied.
/// </summary>
public class Track : MonoBehaviour
{
    [SerializeField] private AudioSource m_audioSource;

    private List<Note> m_notes = new List<Note>();
    private float m_time;

    public bool IsPlaying { get; private set; }

    /// <summary>Seconds the track lasts: its audio, or the chart when there is no audio.</summary>
    public float Length { get; private set; }

    public bool IsFinished
    {
        get { return IsPlaying && m_time >= Length; }
    }

    public List<Note> Notes
    {
        get { return m_notes; }
    }

    private void Awake()
    {
        MessageSystem.Receive(Message.Pause, OnPause);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.Pause, OnPause);
    }

    public void Load(TrackContent content, GameData.DifficultyLevel difficulty)
    {
        m_notes = new List<Note>();
        foreach (Dictionary<string, string> row in TSVParser.Parse(content.TrackMarkup[(int)difficulty].text))
        {
            if (TSVParser.SafelyGetDataString(row, "NoteIndex", string.Empty) == string.Empty)
            {
                continue;
            }
            Note note = new Note();
            note.NoteIndex = uint.Parse(row["NoteIndex"]);
            note.NoteType = (Note.Type)int.Parse(row["NoteType"]);
            note.StartTime = float.Parse(row["StartTime"], CultureInfo.InvariantCulture);
            note.EndTime = float.Parse(row["EndTime"], CultureInfo.InvariantCulture);
            note.FlickDirection = (Note.Direction)int.Parse(row["FlickDirection"]);
            note.DoubleNote = StringHelper.ParseBool(row["DoubleNote"], false);
            m_notes.Add(note);
        }
        m_audioSource.clip = content.Audio;
        Length = content.Audio != null ? content.Audio.length : 0f;
        foreach (Note note in m_notes)
        {
            Length = Mathf.Max(Length, Mathf.Max(note.EndTime, note.StartTime));
        }
    }

    public void Play()
    {
        m_time = 0f;
        IsPlaying = true;
        m_audioSource.Play();
    }

    public void Stop()
    {
        IsPlaying = false;
        m_audioSource.Stop();
    }

    public float GetTime()
    {
        return m_time + AudioLatency.CalibrationOffset;
    }

    /// <summary>The notes that start from start (inclusive) to end (exclusive).</summary>
    public List<Note> GetNotesInRange(float start, float end)
    {
        return m_notes.FindAll(note => note.StartTime >= start && note.StartTime < end);
    }

    private void Update()
    {
        if (IsPlaying)
        {
            m_time += Time.deltaTime;
        }
    }

    private void OnPause(object paused)
    {
        if ((bool)paused)
        {
            m_audioSource.Pause();
        }
        else
        {
            m_audioSource.UnPause();
        }
    }
}
