using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tap buttons of a player's power-up phase: each note of the phase becomes a button that shrinks to
/// its time and is graded when tapped (TapButton.HitNote). Who taps is set by Initialise: the touch screen,
/// the other device (its TapNoteHit messages), or, with neither, the AI (an AIIntention on the button).
/// </summary>
public class TapController : MonoBehaviour
{
    public PlayerBase Player;

    [SerializeField] private GameObject m_tapButtonPrefab;
    /// <summary>Where the buttons appear, in turn.</summary>
    [SerializeField] private RectTransform[] m_buttonPositions;
    /// <summary>Seconds a button takes to shrink to its time.</summary>
    [SerializeField] private float m_windowSize = 1f;

    private readonly List<TapButton> m_buttons = new List<TapButton>();
    private int m_nextPosition;

    public bool NetworkControlled { get; private set; }
    public bool GestureControlled { get; private set; }
    public bool AutoMissTaps { get; private set; }

    public void Initialise(bool networkControlled, bool gestureControlled, bool autoMissTaps)
    {
        NetworkControlled = networkControlled;
        GestureControlled = gestureControlled;
        AutoMissTaps = autoMissTaps;
    }

    public void Spawn(Note note)
    {
        GameObject instance = ObjectPool.Create(m_tapButtonPrefab);
        instance.transform.SetParent(m_buttonPositions[m_nextPosition], false);
        m_nextPosition = (m_nextPosition + 1) % m_buttonPositions.Length;
        TapButton button = instance.GetComponent<TapButton>();
        button.TriggerTime = note.StartTime;
        button.TrackTime = Player.Track.GetTime();
        button.NoteIndex = note.NoteIndex;
        button.WindowSize = m_windowSize;
        button.NetworkControlled = NetworkControlled;
        button.AutoMissTaps = AutoMissTaps;
        button.TapCallback = OnTapped;
        button.Reset();
        // The flag is read when the button is enabled, so it is set with the button disabled.
        instance.SetActive(false);
        button.GestureControlled = GestureControlled;
        instance.SetActive(true);
        m_buttons.Add(button);
        if (Player.IsAIControlled)
        {
            Player.Plan(instance, note.NoteIndex, note.StartTime, note.StartTime);
        }
    }

    public void Clear()
    {
        foreach (TapButton button in m_buttons.ToArray())
        {
            Remove(button);
        }
    }

    /// <summary>The other device's player tapped its oldest button with this quality.</summary>
    public void RemoteTap(GameData.HitQuality quality)
    {
        if (m_buttons.Count > 0)
        {
            TapButton button = m_buttons[0];
            Remove(button);
            Player.TapHit(quality, button.TrackTime - button.TriggerTime, button);
        }
    }

    private void Update()
    {
        foreach (TapButton button in m_buttons.ToArray())
        {
            button.TrackTime = Player.Track.GetTime();
            AIIntention intention = button.GetComponent<AIIntention>();
            if (intention != null && !intention.Done && button.TrackTime >= intention.StartTime)
            {
                intention.Done = true;
                button.HitNote();
            }
        }
    }

    private void OnTapped(GameData.HitQuality quality, float delta, TapButton button)
    {
        Remove(button);
        if (GestureControlled && OnlineSystem.IsNetworkGame)
        {
            CustomMessages.TapNoteHit message = new CustomMessages.TapNoteHit();
            message.Quality = (int)quality;
            message.PlayerIdx = Player.m_playerIndex;
            NetMessageHandler.SendMessage(CustomMessages.k_tapHit, message);
        }
        Player.TapHit(quality, delta, button);
    }

    private void Remove(TapButton button)
    {
        m_buttons.Remove(button);
        ObjectPool.Remove(button.gameObject);
    }
}
