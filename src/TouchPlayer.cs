/*
 * A locally controlled player driven by touch, built on PlayerBase. It subscribes to gestures,
 * initialises its TapController, records taps into the track record, and broadcasts note and
 * ability events while a network game is running. Each note send method builds a message from the
 * note's index, the current track time and the flick direction, sends it through NetMessageHandler
 * under a message id, and logs it on the networking channel. Hold and release both use the
 * NoteUpdate message and differ only in their id.
 */
using UnityEngine;

public class TouchPlayer : PlayerBase
{
    public override void Start()
    {
        base.Start();
        InputHandler.Instance.Subscribe(GestureHandler);
        TapController.Initialise(false, true, true);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // This mirrors the subscription made in Start, so InputHandler keeps no handler pointing
        // at a destroyed player.
        InputHandler.Instance.UnSubscribe(GestureHandler);
    }

    protected override void OnTap(GameData.HitQuality quality, float delta, float startTime, uint noteIndex)
    {
        // Taps are stored only when a track record exists. startTime fills both time arguments of
        // the entry.
        if (m_trackRecord != null)
        {
            m_trackRecord.Add((int)noteIndex, PlayerTrackRecord.PlayerInput.Type.Phase2Tap, quality, startTime, startTime);
        }
    }

    public override void NetworkSendNoteStart(NoteBase note, Vector2 flickDirection)
    {
        // Send note start message to everyone.
        if (OnlineSystem.IsNetworkGame)
        {
            CustomMessages.NoteStart noteMessage = new CustomMessages.NoteStart();
            noteMessage.NoteIdx = note.NoteData.NoteIndex;
            // TimeStamp is the track time at the moment of sending, not the note's scheduled time.
            noteMessage.TimeStamp = m_track.GetTime();
            noteMessage.Flick = flickDirection;
            NetMessageHandler.SendMessage(CustomMessages.k_noteStart, noteMessage);
            Logger.Log(LogChannel.Networking, string.Format("INFO:\tSent note start message, index {0}, timestamp {1}, flick {2}, note type {3}", noteMessage.NoteIdx, noteMessage.TimeStamp, noteMessage.Flick, note.NoteData.NoteType));       
        }
    }

    public override void NetworkSendNoteHold(NoteBase note, Vector2 flickDirection)
    {
        // Send note hold message to everyone.
        if (OnlineSystem.IsNetworkGame)
        {
            CustomMessages.NoteUpdate noteMessage = new CustomMessages.NoteUpdate();
            noteMessage.NoteIdx = note.NoteData.NoteIndex;
            noteMessage.TimeStamp = m_track.GetTime();
            noteMessage.Flick = flickDirection;
            // Missed is always false for messages sent from here. Held copies the note's current
            // state.
            noteMessage.Missed = false;
            noteMessage.Held = note.Held;
            NetMessageHandler.SendMessage(CustomMessages.k_noteHold, noteMessage);
            Logger.Log(LogChannel.Networking, string.Format("INFO:\tSent note hold message, index {0}, timestamp {1}, flick {2}, missed {3}, held {4}, note type {5}", noteMessage.NoteIdx, noteMessage.TimeStamp, noteMessage.Flick, noteMessage.Missed, noteMessage.Held, note.NoteData.NoteType));
        }
    }

    public override void NetworkSendNoteRelease(NoteBase note, Vector2 flickDirection)
    {
        // Send note end message to everyone.
        if (OnlineSystem.IsNetworkGame)
        {
            CustomMessages.NoteUpdate noteMessage = new CustomMessages.NoteUpdate();
            noteMessage.NoteIdx = note.NoteData.NoteIndex;
            noteMessage.TimeStamp = m_track.GetTime();
            noteMessage.Flick = flickDirection;
            noteMessage.Missed = false;
            noteMessage.Held = note.Held;
            // The payload is built exactly as in the hold message, so the k_noteRelease id is the
            // only thing that marks the note as ended.
            NetMessageHandler.SendMessage(CustomMessages.k_noteRelease, noteMessage);
            Logger.Log(LogChannel.Networking, string.Format("INFO:\tSent note release message, index {0}, timestamp {1}, flick {2}, missed {3}, held {4}, note type {5}", noteMessage.NoteIdx, noteMessage.TimeStamp, noteMessage.Flick, noteMessage.Missed, noteMessage.Held, note.NoteData.NoteType));
        }
    }

    public override void NetworkSendAbilityStart()
    {
        // The other device starts this player's ability on its own copy of the player.
        if (OnlineSystem.IsNetworkGame)
        {
            // No fields are set on the AbilityStart message, so receivers act on the message id
            // alone.
            NetMessageHandler.SendMessage(CustomMessages.k_abilityStart, new CustomMessages.AbilityStart());
        }
    }
}
