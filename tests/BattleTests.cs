/*
 * Holds the helpers both test classes use to fill GameData, enter Gameplay through the countdown,
 * find players and notes, wait on the track's clock and inject touches, as well as facts on the
 * match itself. A fact starts a match, registers Hits to collect graded hits from PlayerHitNoteVFX
 * messages, and waits to a note's time with UntilTrackTime. It then taps, holds or flicks in the
 * local lane and checks the grades, score, damage or gold. In the online facts this process also
 * acts as the other device, through NetworkTests helpers or a UnityEngine.Networking server, and
 * sends CustomMessages as the remote player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using Xunit;

/// <summary>The Gameplay state's match: the lane's notes judged by timing, the power-up phase, the AI, the online opponent.</summary>
public class BattleTests
{
    /// <summary>Where the local player (slot 1, the right half of the screen) touches.</summary>
    internal static readonly Vector2 LocalLane = new Vector2(810f, 960f);

    /// <summary>Enters Gameplay for a match (or starts what leads there) and runs to the end of the countdown, closing any tutorial shown.</summary>
    internal static Track StartMatch(Play play, GameData.GameMode mode, string opponentChampion = "frost", string localChampion = "blaze", bool setUp = true, System.Action start = null)
    {
        // When setUp is false, the caller has already filled GameData, as the online facts do
        // through matchmaking. Slot 1 is the local player and slot 0 the opponent.
        if (setUp)
        {
            play.Frames(1);
            PlayerProgression.Load();
            GameData data = GameData.Instance;
            data.CurrentMode = mode;
            // So every fact plays the same notes on easy.
            data.CurrentTrack = new AssetID("neonpulse");
            data.Difficulty = GameData.DifficultyLevel.easy;
            data.Characters[1] = new AssetID("mika");
            data.Champions[1] = new AssetID(localChampion);
            data.Arenas[1] = new AssetID("dojo");
            data.Characters[0] = new AssetID("rex");
            data.Champions[0] = new AssetID(opponentChampion);
            data.Arenas[0] = new AssetID("rooftop");
        }
        bool countdownDone = false;
        // Registered before Gameplay is requested, so a countdown that ends during the request
        // still sets the flag.
        MessageSystem.Receive(Message.CountdownComplete, o => countdownDone = true);
        (start ?? (() => play.Game.RequestStateChange("Gameplay")))();
        // Each wait ends either on the countdown or on a tutorial popup. A popup is closed with OK
        // and given 30 frames, and then the loop waits again, so any number of popups in a row are
        // closed.
        while (!countdownDone)
        {
            play.Until(() => countdownDone || Object.FindObjectOfType<TutorialPopup>() != null, "the countdown");
            if (!countdownDone)
            {
                play.Press("OK");
                play.Frames(30);
            }
        }
        // This Track is the one the facts read notes and time from.
        return Object.FindObjectOfType<Track>();
    }

    internal static PlayerBase Player(int index)
    {
        // Returns null when no player has that index.
        return System.Array.Find(Object.FindObjectsOfType<PlayerBase>(), p => p.m_playerIndex == index);
    }

    internal static Note FirstNote(Track track, Note.Type type, int skip = 0)
    {
        // Notes of the type are counted in track.Notes order, so skip 1 is the second; asking past
        // the last one throws ArgumentOutOfRangeException.
        return track.Notes.FindAll(n => n.NoteType == type)[skip];
    }

    /// <summary>Runs until the track's clock reaches the time, less the frame the touch takes to be seen.</summary>
    internal static void UntilTrackTime(Play play, Track track, float time)
    {
        // For a note at 2.0 s, the wait stops at track time 2.0 minus Play.FrameTime, so a touch
        // made then lands near 2.0 s.
        play.Until(() => track.GetTime() >= time - Play.FrameTime, "track time " + time);
    }

    internal static void Tap(Play play, Vector2 position)
    {
        // Both phases are queued before any frame runs, and the two frames then play them.
        Input.Touch(0, position, TouchPhase.Began);
        Input.Touch(0, position, TouchPhase.Ended);
        play.Frames(2);
    }

    /// <summary>A touch at the position that moves by the offset and lifts there.</summary>
    internal static void Flick(Vector2 position, Vector2 offset)
    {
        // Unlike Tap, this runs no frames; callers run them afterwards with play.Frames or
        // play.Until.
        Input.Touch(0, position, TouchPhase.Began);
        Input.Touch(0, position + offset, TouchPhase.Moved);
        Input.Touch(0, position + offset, TouchPhase.Ended);
    }

    /// <summary>The hits reported for a player, in order.</summary>
    internal static List<GameData.HitQuality> Hits(int player)
    {
        // The receiver stays registered, so the list keeps growing for the rest of the play; each
        // call adds its own receiver and list.
        List<GameData.HitQuality> hits = new List<GameData.HitQuality>();
        MessageSystem.Receive(Message.PlayerHitNoteVFX, o =>
        {
            MessagePayload.HitAccuracy hit = (MessagePayload.HitAccuracy)o;
            if (hit.PlayerIndex == player)
            {
                hits.Add(hit.Quality);
            }
        });
        return hits;
    }

    [Fact]
    public void TapsAreGradedByTheConfiguredWindowsAndAnUntouchedNoteIsMissed()
    {
        using (Play play = new Play())
        {
            Track track = StartMatch(play, GameData.GameMode.LocalDuel);
            // Collects only from here on, after the countdown, and only for the local slot 1.
            List<GameData.HitQuality> hits = Hits(1);

            UntilTrackTime(play, track, FirstNote(track, Note.Type.Tap).StartTime);
            Tap(play, LocalLane);
            // The second tap is 0.15 s late, which the assert expects to be graded OK.
            UntilTrackTime(play, track, FirstNote(track, Note.Type.Tap, 1).StartTime + 0.15f);
            Tap(play, LocalLane);
            // The first hold is left untouched, and half a second past its start it is expected as
            // a Miss.
            UntilTrackTime(play, track, FirstNote(track, Note.Type.Hold).StartTime + 0.5f);

            Assert.Equal(new[] { GameData.HitQuality.Perfect, GameData.HitQuality.OK, GameData.HitQuality.Miss }, hits);
            // The Perfect and the OK together score 200.
            Assert.Equal(200, Player(1).TotalScore);
            // The log line names slot 1 and note index 0 for the first judged note.
            Assert.True(play.LogHas("Player 1 note 0: Perfect"));
        }
    }

    [Fact]
    public void AHoldHeldThroughItsEndScoresAndOneReleasedEarlyMisses()
    {
        using (Play play = new Play())
        {
            Track track = StartMatch(play, GameData.GameMode.LocalDuel);
            List<GameData.HitQuality> hits = Hits(1);
            PlayerBase opponent = Player(0);
            Note hold = FirstNote(track, Note.Type.Hold);

            UntilTrackTime(play, track, hold.StartTime);
            // Drops the grades of the untouched notes before the hold, leaving only the hold's own
            // grade.
            hits.Clear();
            Input.Touch(0, LocalLane, TouchPhase.Began);
            // One frame lets the press land before the damage baseline is read.
            play.Frames(1);
            float damageBefore = opponent.PendingDamage;
            UntilTrackTime(play, track, hold.EndTime + 0.1f);
            Assert.Equal(new[] { GameData.HitQuality.Perfect }, hits);
            // Holding built damage beat by beat, beyond the hit itself.
            Assert.True(opponent.PendingDamage - damageBefore > 0.03f || opponent.AnimDamage > 0f);
            Input.Touch(0, LocalLane, TouchPhase.Ended);

            Note second = FirstNote(track, Note.Type.Hold, 1);
            UntilTrackTime(play, track, second.StartTime);
            Input.Touch(0, LocalLane, TouchPhase.Began);
            // Released halfway between start and end, so the hold is not carried through.
            UntilTrackTime(play, track, (second.StartTime + second.EndTime) / 2f);
            Input.Touch(0, LocalLane, TouchPhase.Ended);
            play.Frames(2);
            Assert.Equal(GameData.HitQuality.Miss, hits[hits.Count - 1]);
        }
    }

    [Fact]
    public void AFlickScoresInTheNotesDirectionAndMissesInAnother()
    {
        using (Play play = new Play())
        {
            Track track = StartMatch(play, GameData.GameMode.LocalDuel);
            List<GameData.HitQuality> hits = Hits(1);
            // Checks that the first horizontal flick points left and the first vertical one points
            // up before either is played.
            Note left = FirstNote(track, Note.Type.FlickHoriz);
            Note up = FirstNote(track, Note.Type.FlickVert);
            Assert.Equal(Note.Direction.Left, left.FlickDirection);
            Assert.Equal(Note.Direction.Up, up.FlickDirection);

            List<GameData.HitQuality> grades = new List<GameData.HitQuality>();
            foreach (Note flick in new[] { left, up })
            {
                UntilTrackTime(play, track, flick.StartTime);
                // The count taken before each swipe makes the wait end on that flick's own grade.
                int before = hits.Count;
                Input.Touch(0, LocalLane, TouchPhase.Began);
                // Left for both: right for the first, wrong for the second.
                Input.Touch(0, LocalLane + new Vector2(-60f, 0f), TouchPhase.Moved);
                Input.Touch(0, LocalLane + new Vector2(-120f, 0f), TouchPhase.Moved);
                Input.Touch(0, LocalLane + new Vector2(-120f, 0f), TouchPhase.Ended);
                play.Until(() => hits.Count > before, "the flick's grade");
                grades.Add(hits[hits.Count - 1]);
            }
            Assert.Equal(new[] { GameData.HitQuality.Perfect, GameData.HitQuality.Miss }, grades);
        }
    }

    [Fact]
    public void ACollectedGoldCoinAddsGold()
    {
        using (Play play = new Play())
        {
            Track track = StartMatch(play, GameData.GameMode.LocalDuel);
            // Gold is read after the countdown, so the +3 counts only the coin tapped here.
            int gold = PlayerProgression.Gold;
            UntilTrackTime(play, track, FirstNote(track, Note.Type.GoldCoin).StartTime);
            Tap(play, LocalLane);
            Assert.Equal(gold + 3, PlayerProgression.Gold);
        }
    }

    [Fact]
    public void AModeSwitchStartsThePowerUpCountdownAndATapButtonIsGradedInItsWindow()
    {
        using (Play play = new Play())
        {
            Track track = StartMatch(play, GameData.GameMode.LocalDuel);
            bool powerUp = false;
            // Registered after the countdown; the mode switch note should send the message as the
            // track passes it.
            MessageSystem.Receive(Message.TriggerPowerUpCountdown, o => powerUp = true);
            Note modeSwitch = FirstNote(track, Note.Type.ModeSwitch);
            UntilTrackTime(play, track, modeSwitch.StartTime + 0.1f);
            Assert.True(powerUp);

            List<GameData.HitQuality> hits = Hits(1);
            // The first note of any type starting after the switch, in track.Notes order; Find
            // gives null if there is none.
            Note firstTap = track.Notes.Find(n => n.StartTime > modeSwitch.StartTime);
            UntilTrackTime(play, track, firstTap.StartTime + 0.1f);
            // Picks the button for that note under player 1's TapController, since both players
            // have buttons for the same note index.
            TapButton button = System.Array.Find(Object.FindObjectsOfType<TapButton>(), b => b.NoteIndex == firstTap.NoteIndex && Player(1).TapController == b.GetComponentInParent<TapController>());
            Assert.NotNull(button);
            Tap(play, button.transform.position);
            // A tap 0.1 s late on a tap button is expected as Good.
            Assert.Equal(new[] { GameData.HitQuality.Good }, hits);
            // The same button must no longer be active with that note index.
            Assert.Null(System.Array.Find(Object.FindObjectsOfType<TapButton>(), b => b == button && b.isActiveAndEnabled && b.NoteIndex == firstTap.NoteIndex));
        }
    }

    [Fact]
    public void TheAIScoresOnItsOwn()
    {
        using (Play play = new Play())
        {
            Track track = StartMatch(play, GameData.GameMode.AIBattle);
            // Set after the countdown, so it counts only where the difficulty is read after the
            // match has started.
            GameData.Instance.Difficulty = GameData.DifficultyLevel.hard;
            List<GameData.HitQuality> hits = Hits(0);
            UntilTrackTime(play, track, 12f);
            Assert.Contains(hits, q => q != GameData.HitQuality.Miss);
            Assert.True(Player(0).TotalScore > 0);
            // Any sign of damage to the local player will do: pending, animated, or the bar pushed
            // past its middle at 0.5.
            Assert.True(Player(1).PendingDamage > 0f || Player(1).AnimDamage > 0f || Object.FindObjectOfType<BattleBar>().NormalisedPosition > 0.5f);
        }
    }

    [Fact]
    public void TheLocalPlayersInputsAreRecorded()
    {
        using (Play play = new Play())
        {
            Track track = StartMatch(play, GameData.GameMode.LocalDuel);
            UntilTrackTime(play, track, FirstNote(track, Note.Type.Tap).StartTime);
            Tap(play, LocalLane);
            UntilTrackTime(play, track, FirstNote(track, Note.Type.FlickHoriz).StartTime);
            Flick(LocalLane, new Vector2(-120f, 0f));
            // Three frames let the flick, which runs none itself, be judged and recorded.
            play.Frames(3);

            // The record is read from a private field, so renaming that field breaks this fact.
            PlayerTrackRecord record = Inspector.Get<PlayerTrackRecord>(Player(1), "m_trackRecord");
            // The match was set up with plain neonpulse, but the record carries its version a.
            Assert.Equal(new AssetID("neonpulse", AssetID.Version.a), record.TrackID);
            Assert.Equal(new AssetID("blaze"), record.ChampionID);
            Assert.Equal(2, record.Inputs.Count);
            Assert.Equal(PlayerTrackRecord.PlayerInput.Type.Tap, record.Inputs[0].InputType);
            Assert.Equal(GameData.HitQuality.Perfect, record.Inputs[0].Quality);
            Assert.Equal(PlayerTrackRecord.PlayerInput.Type.Flick, record.Inputs[1].InputType);
            // The flick is recorded against the first horizontal flick's index.
            Assert.Equal((int)FirstNote(track, Note.Type.FlickHoriz).NoteIndex, record.Inputs[1].NoteIndex);
        }
    }

    /// <summary>An online duel that this device hosts; the test is the other device, its client.</summary>
    private static NetworkClient StartOnlineDuelAsHost(Play play, string champion = "frost_0")
    {
        play.Frames(1);
        PlayerProgression.Load();
        GameData.Instance.CurrentTrack = new AssetID("neonpulse");
        GameData.Instance.Difficulty = GameData.DifficultyLevel.easy;
        bool found = false;
        // This device asks for an opponent first, and the test then joins its match as the other
        // device with the given champion; found turns true when the two meet.
        Matchmaking.Instance.FindOpponent(() => found = true, error => Assert.Fail(error));
        NetworkClient client = NetworkTests.JoinAsOtherDevice(play, NetworkTests.MatchName("neonpulse_1"), new List<CustomMessages.GameInfo>(), champion);
        play.Until(() => found, "the other device");
        // The other device declares itself ready before Gameplay is entered.
        client.Send(CustomMessages.k_ready, new CustomMessages.Ready());
        GameData.Instance.CurrentMode = GameData.GameMode.OnlineDuel;
        // setUp is false, so the track and difficulty set here, and whatever matchmaking left in
        // GameData, stand.
        StartMatch(play, GameData.GameMode.OnlineDuel, setUp: false);
        // The returned client is how the facts act as the remote player.
        return client;
    }

    [Fact]
    public void InAnOnlineDuelTheOtherDevicesNotesArePlayedByTheRemotePlayer()
    {
        using (Play play = new Play())
        {
            NetworkClient client = StartOnlineDuelAsHost(play);
            Track track = Object.FindObjectOfType<Track>();
            // Slot 0 is played by the network player, not the AI.
            Assert.IsType<RemoteNetworkPlayer>(Player(0));
            List<GameData.HitQuality> hits = Hits(0);

            Note first = FirstNote(track, Note.Type.Tap);
            UntilTrackTime(play, track, first.StartTime + 0.1f);
            CustomMessages.NoteStart note = new CustomMessages.NoteStart();
            note.NoteIdx = first.NoteIndex;
            // The time stamp is 0.1 s after the note's start, and the hit is expected as Good,
            // like a local tap that late.
            note.TimeStamp = first.StartTime + 0.1f;
            client.Send(CustomMessages.k_noteStart, note);
            play.Until(() => hits.Count > 0, "the remote note");
            Assert.Equal(GameData.HitQuality.Good, hits[0]);
            Assert.True(Player(1).PendingDamage > 0f || Player(1).AnimDamage > 0f);
        }
    }

    [Fact]
    public void ADepartedOpponentOrALostHostTakesThePlayerToItsScreen()
    {
        using (Play play = new Play())
        {
            NetworkClient client = StartOnlineDuelAsHost(play);
            // The other device leaves mid-match; this device shows the departure screen and then
            // the win results.
            client.Disconnect();
            play.Until(() => play.Screen.name == "OpponentDisconnected", "the opponent's departure");
            play.Until(() => play.Screen.name == "WinResults", "the win");
        }
        using (Play play = new Play())
        {
            play.Frames(1);
            PlayerProgression.Load();
            GameData.Instance.CurrentTrack = new AssetID("neonpulse");
            // Here the roles swap: the test hosts a two-player advertised match with no password
            // on a new GameObject, and this device joins it as a client.
            NetworkMatch matchmaker = new GameObject("OtherDevice").AddComponent<NetworkMatch>();
            MatchInfo hosted = null;
            matchmaker.CreateMatch(NetworkTests.MatchName("neonpulse_1"), 2, true, "", "", "", 1, 1, (ok, info, data) => hosted = data);
            play.Until(() => hosted != null, "the other device's match");
            CustomMessages.GameInfo looks = new CustomMessages.GameInfo { Name = "Host", Track = "neonpulse_1", Champion = "frost_0", Character = "rex_0", Arena = "rooftop_0" };
            // On connect, the host sends its looks (name, track, champion, character, arena) as
            // the intro message, and each Ready is echoed back.
            NetworkServer.RegisterHandler(MsgType.Connect, msg => NetworkServer.SendToClient(msg.conn.connectionId, CustomMessages.k_introMessageID, looks));
            NetworkServer.RegisterHandler(CustomMessages.k_ready, msg => NetworkServer.SendToClient(msg.conn.connectionId, CustomMessages.k_ready, new CustomMessages.Ready()));
            // Listens for the match on port 9000.
            NetworkServer.Listen(hosted, 9000);
            bool found = false;
            Matchmaking.Instance.FindOpponent(() => found = true, error => Assert.Fail(error));
            play.Until(() => found, "the host");
            GameData.Instance.CurrentMode = GameData.GameMode.OnlineDuel;
            StartMatch(play, GameData.GameMode.OnlineDuel, setUp: false);

            // Dropping every connection is a lost host for this device, which shows LostConnection
            // and then goes back to the FrontEnd state.
            NetworkServer.DisconnectAll();
            play.Until(() => play.Screen.name == "LostConnection", "the lost connection");
            play.Until(() => play.State.name == "FrontEnd", "the front end");
        }
    }

    [Fact]
    public void InAnOnlineDuelEachPlayersNukeStartsOnTheOtherDeviceAndItsDefusingIsReported()
    {
        using (Play play = new Play())
        {
            play.Frames(1);
            // Set before the online setup, because StartMatch runs there with setUp false and so
            // assigns no champions itself.
            GameData.Instance.Champions[1] = new AssetID("bomber");
            NetworkClient client = StartOnlineDuelAsHost(play, "bomber_0");
            CustomMessages.BombUpdate bombUpdate = null;
            bool abilityThere = false;
            // The handlers record what this device sends to the other one: its bomb reports and
            // its ability start.
            client.RegisterHandler(CustomMessages.k_bombUpdate, msg => bombUpdate = msg.ReadMessage<CustomMessages.BombUpdate>());
            client.RegisterHandler(CustomMessages.k_abilityStart, msg => abilityThere = true);
            Track track = Object.FindObjectOfType<Track>();

            // The other player lights its meter, starts its ability and hits its note: the nuke flies here.
            for (int i = 0; i < 2; i++)
            {
                Note note = FirstNote(track, Note.Type.Tap, i);
                UntilTrackTime(play, track, note.StartTime);
                client.Send(CustomMessages.k_noteStart, new CustomMessages.NoteStart { NoteIdx = note.NoteIndex, TimeStamp = note.StartTime });
                if (i == 0)
                {
                    client.Send(CustomMessages.k_abilityStart, new CustomMessages.AbilityStart());
                }
            }
            play.Until(() => Object.FindObjectOfType<Nuke>() != null, "the other player's nuke");
            Nuke nuke = Object.FindObjectOfType<Nuke>();
            play.Until(() => nuke.NormalisedTime > 0.55f, "the nuke to cross over");
            // A single tap past 0.55 of the flight is expected to defuse this nuke; the Vector3
            // position becomes a touch position by dropping z.
            Tap(play, nuke.transform.position);
            play.Until(() => bombUpdate != null, "the defusing to be reported");
            Assert.True(bombUpdate.Defused);

            // The third tap note relights the local meter before the ability is triggered
            // directly.
            UntilTrackTime(play, track, FirstNote(track, Note.Type.Tap, 2).StartTime);
            Tap(play, LocalLane);
            Player(1).TriggerAbility();
            // The wait ends when the other device receives the ability start.
            play.Until(() => abilityThere, "the local ability at the other device");

            // The local nuke flies to the other device, whose player defuses it: none is left to deal damage.
            UntilTrackTime(play, track, FirstNote(track, Note.Type.FlickVert).StartTime);
            Flick(LocalLane, new Vector2(0f, 120f));
            play.Until(() => Object.FindObjectOfType<Nuke>() != null, "the local nuke");
            // The other device reports the local nuke defused.
            client.Send(CustomMessages.k_bombUpdate, new CustomMessages.BombUpdate { Defused = true });
            play.Until(() => Object.FindObjectOfType<Nuke>() == null, "the defusing");
            Assert.Equal(0f, Player(1).MyAbility.GetRemainingDamage());
        }
    }
}
