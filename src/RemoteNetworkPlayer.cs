/*
 * Registers one handler per message id in Start and removes the same ids in OnDestroy, so this
 * player answers the other device's messages only while it exists. Each handler reads one message
 * from the NetworkMessage and turns it into a call on PlayerBase or on its TapController.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The player on the other device of an online match: it plays the notes that the other device's
/// NoteStart / NoteUpdate / TapNoteHit messages report, at the times they report, and starts its ability
/// when the other device's AbilityStart says it started there.
/// </summary>
public class RemoteNetworkPlayer : PlayerBase
{
    public override void Start()
    {
        base.Start();
        TapController.Initialise(true, false, false);
        NetMessageHandler.RegisterHandler(CustomMessages.k_noteStart, OnNoteStart);
        NetMessageHandler.RegisterHandler(CustomMessages.k_noteHold, OnNoteHold);
        NetMessageHandler.RegisterHandler(CustomMessages.k_noteRelease, OnNoteRelease);
        NetMessageHandler.RegisterHandler(CustomMessages.k_tapHit, OnTapHit);
        NetMessageHandler.RegisterHandler(CustomMessages.k_abilityStart, OnAbilityStart);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Each id registered in Start is unregistered here, one for one, so a message id added to
        // Start needs its own line here too.
        NetMessageHandler.UnregisterHandler(CustomMessages.k_noteStart);
        NetMessageHandler.UnregisterHandler(CustomMessages.k_noteHold);
        NetMessageHandler.UnregisterHandler(CustomMessages.k_noteRelease);
        NetMessageHandler.UnregisterHandler(CustomMessages.k_tapHit);
        NetMessageHandler.UnregisterHandler(CustomMessages.k_abilityStart);
    }

    private void OnNoteStart(NetworkMessage message)
    {
        CustomMessages.NoteStart noteStart = message.ReadMessage<CustomMessages.NoteStart>();
        NoteBase note = FindNote(noteStart.NoteIdx);
        // An index this lane doesn't know is logged and the whole message dropped, so neither the
        // press nor the flick below happens.
        if (note == null)
        {
            Logger.LogWarning(LogChannel.Networking, "The other player played a note that isn't in the lane: " + noteStart.NoteIdx);
            return;
        }
        // Only a note not yet hit is pressed, so a repeated NoteStart for the same note doesn't
        // press it twice; the flick check below runs either way.
        if (!note.Hit)
        {
            // The note index goes in as the third argument, and OnNoteRelease hands that same
            // index to ReleaseFinger, so the press and the later release share one number.
            PressNote(note, noteStart.TimeStamp, (int)noteStart.NoteIdx);
        }
        // A zero vector means no flick came with the message; only a FlickNote takes one.
        if (note is FlickNote && noteStart.Flick != Vector2.zero)
        {
            Flick(note, noteStart.Flick);
        }
    }

    private void OnNoteHold(NetworkMessage message)
    {
        CustomMessages.NoteUpdate update = message.ReadMessage<CustomMessages.NoteUpdate>();
        NoteBase note = FindNote(update.NoteIdx);
        // Unlike OnNoteStart, an unknown index is ignored here without a warning.
        if (note != null)
        {
            note.Held = update.Held;
        }
    }

    private void OnNoteRelease(NetworkMessage message)
    {
        CustomMessages.NoteUpdate update = message.ReadMessage<CustomMessages.NoteUpdate>();
        // No note lookup is done here; the index is passed straight on, with no check that the
        // note is in the lane.
        ReleaseFinger((int)update.NoteIdx, update.TimeStamp);
    }

    private void OnTapHit(NetworkMessage message)
    {
        CustomMessages.TapNoteHit tap = message.ReadMessage<CustomMessages.TapNoteHit>();
        // The quality arrives as a number and is cast to GameData.HitQuality as it stands.
        TapController.RemoteTap((GameData.HitQuality)tap.Quality);
    }

    private void OnAbilityStart(NetworkMessage message)
    {
        // The message body is never read; the message's arrival alone starts the ability.
        TriggerAbility();
    }
}
