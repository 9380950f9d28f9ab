/*
 * Drives the game's Matchmaking through both roles of a two-device duel. In one role the test
 * joins the match the game hosts, through JoinAsOtherDevice. In the other the test hosts a match
 * itself with NetworkServer handlers and lets the game find it. Each side introduces itself with a
 * GameInfo message on connect, and the tests check what the game adopts from the other side's
 * message and what it sends back. StartLocalPlayer must run before FindOpponent, since the track
 * and difficulty it sets decide the match name, for example neonpulse at medium gives
 * "neonpulse_2".
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using Xunit;

/// <summary>
/// The online duel link: the game's Matchmaking on one side, the test acting as the other device through
/// the stand-in's matchmaker, NetworkClient or NetworkServer and the project's CustomMessages.
/// </summary>
public class NetworkTests
{
    /// <summary>
    /// Builds the introduction one device sends on connect. Its ids carry a "_0" suffix, and the
    /// tests expect them back as plain AssetIDs, so "rex_0" is checked as AssetID("rex").
    /// </summary>
    private static CustomMessages.GameInfo Looks(string name, string track, float calibration, string champion = "frost_0")
    {
        CustomMessages.GameInfo info = new CustomMessages.GameInfo();
        info.Name = name;
        info.Track = track;
        info.Champion = champion;
        info.Character = "rex_0";
        info.Arena = "rooftop_0";
        info.CalibrationOffset = calibration;
        return info;
    }

    /// <summary>
    /// Matches are listed under the Base64 of the UTF-8 bytes of a track-and-difficulty string such
    /// as "neonpulse_2", so the tests compare names through this same encoding instead of writing
    /// the encoded text out.
    /// </summary>
    internal static string MatchName(string track)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(track));
    }

    /// <summary>
    /// Waits one frame so the game's objects exist before progression is loaded and the shared
    /// GameData is set. FindOpponent then reads the name, track and difficulty set here.
    /// </summary>
    private static void StartLocalPlayer(Play play, string track, GameData.DifficultyLevel difficulty)
    {
        play.Frames(1);
        PlayerProgression.Load();
        PlayerProgression.Name = "Local";
        GameData.Instance.CurrentTrack = new AssetID(track);
        GameData.Instance.Difficulty = difficulty;
    }

    /// <summary>The other device joins the game's hosted match as a client; what it received comes back.</summary>
    internal static NetworkClient JoinAsOtherDevice(Play play, string expectedMatchName, List<CustomMessages.GameInfo> received, string champion = "frost_0")
    {
        // The game must already be hosting, or the listing below could come back empty and
        // Assert.Single would fail.
        play.Until(() => OnlineSystem.IsServer, "the game to host");
        NetworkMatch matchmaker = new GameObject("OtherDevice").AddComponent<NetworkMatch>();
        List<MatchInfoSnapshot> matches = null;
        matchmaker.ListMatches(0, 20, "", true, 1, 1, (ok, info, list) => matches = list);
        play.Until(() => matches != null, "the match list");
        // Exactly one open match is expected, so a match left behind by an earlier step also fails
        // here.
        MatchInfoSnapshot match = Assert.Single(matches);
        Assert.Equal(expectedMatchName, match.name);

        MatchInfo joined = null;
        matchmaker.JoinMatch(match.networkId, "", "", "", 1, 1, (ok, info, data) => joined = data);
        play.Until(() => joined != null, "joining the match");
        NetworkClient client = new NetworkClient();
        // The intro goes out only once the connection is up. Its track "ironrhythm_3" differs from
        // the host's, which lets the hosting test show that the host keeps its own track.
        client.RegisterHandler(MsgType.Connect, msg => client.Send(CustomMessages.k_introMessageID, Looks("Remote", "ironrhythm_3", 0.02f, champion)));
        // Every intro the host sends lands in the caller's list, so a caller can wait on its count
        // to know the introductions have gone both ways.
        client.RegisterHandler(CustomMessages.k_introMessageID, msg => received.Add(msg.ReadMessage<CustomMessages.GameInfo>()));
        client.Connect(joined);
        return client;
    }

    [Fact]
    public void WithNoOpenMatchTheGameHostsOneNamedAfterItsTrackAndTakesTheJoinersLooks()
    {
        using (Play play = new Play())
        {
            // Medium difficulty on neonpulse gives the expected match name "neonpulse_2"; the easy
            // tests below expect the "_1" suffix.
            StartLocalPlayer(play, "neonpulse", GameData.DifficultyLevel.medium);
            bool found = false;
            // The error callback fails the test at once, so a matchmaking error shows up here
            // rather than as a timeout.
            Matchmaking.Instance.FindOpponent(() => found = true, error => Assert.Fail(error));

            List<CustomMessages.GameInfo> received = new List<CustomMessages.GameInfo>();
            JoinAsOtherDevice(play, MatchName("neonpulse_2"), received);
            play.Until(() => found, "onSuccess");

            Assert.True(OnlineSystem.IsServer);
            // The values checked next are those Looks put into the joiner's intro: the name, the
            // 0.02 calibration, and ids with their "_0" suffix gone.
            Assert.Equal("Remote", Matchmaking.Instance.RemotePlayerName);
            Assert.Equal(0.02f, Matchmaking.Instance.RemoteCalibration);
            Assert.Equal(new AssetID("rex"), GameData.Instance.Characters[0]);
            Assert.Equal(new AssetID("frost"), GameData.Instance.Champions[0]);
            Assert.Equal(new AssetID("rooftop"), GameData.Instance.Arenas[0]);
            // The host keeps its own track.
            Assert.Equal(new AssetID("neonpulse"), GameData.Instance.CurrentTrack);
            play.Until(() => received.Count == 1, "the host's looks");
            Assert.Equal("Local", received[0].Name);
            Assert.Equal("neonpulse_2", received[0].Track);
            // The host's intro carries its own character, "mika_0", not the joiner's "rex_0" that
            // it adopted for the remote side.
            Assert.Equal("mika_0", received[0].Character);
        }
    }

    [Fact]
    public void WithAnOpenMatchForATrackItHasTheGameJoinsAndAdoptsTheHostsLooksTrackAndDifficulty()
    {
        using (Play play = new Play())
        {
            StartLocalPlayer(play, "neonpulse", GameData.DifficultyLevel.easy);
            // Here the roles swap: the test's object creates a match for "ironrhythm_3" and
            // listens for the game to join it.
            NetworkMatch matchmaker = new GameObject("OtherDevice").AddComponent<NetworkMatch>();
            MatchInfo hosted = null;
            matchmaker.CreateMatch(MatchName("ironrhythm_3"), 2, true, "", "", "", 1, 1, (ok, info, data) => hosted = data);
            play.Until(() => hosted != null, "the other device's match");
            List<CustomMessages.GameInfo> received = new List<CustomMessages.GameInfo>();
            // NetworkServer's handlers are static, so these apply to the Listen call below and
            // answer the game's connection with the host's intro.
            NetworkServer.RegisterHandler(MsgType.Connect, msg => NetworkServer.SendToClient(msg.conn.connectionId, CustomMessages.k_introMessageID, Looks("Host", "ironrhythm_3", -0.01f)));
            NetworkServer.RegisterHandler(CustomMessages.k_introMessageID, msg => received.Add(msg.ReadMessage<CustomMessages.GameInfo>()));
            NetworkServer.Listen(hosted, 9000);

            bool found = false;
            // With a match open, FindOpponent is expected to join instead of hosting, which the
            // IsClient check then confirms.
            Matchmaking.Instance.FindOpponent(() => found = true, error => Assert.Fail(error));
            play.Until(() => found, "onSuccess");

            Assert.True(OnlineSystem.IsClient);
            Assert.Equal("Host", Matchmaking.Instance.RemotePlayerName);
            // The joiner adopts the host's track and a difficulty from the "_3" suffix. With "_1"
            // for easy and "_2" for medium elsewhere in this file, "_3" is checked as hard,
            // replacing the easy set at start.
            Assert.Equal(new AssetID("ironrhythm"), GameData.Instance.CurrentTrack);
            Assert.Equal(GameData.DifficultyLevel.hard, GameData.Instance.Difficulty);
            Assert.Equal(new AssetID("rex"), GameData.Instance.Characters[0]);
            play.Until(() => received.Count == 1, "the joiner's looks");
            Assert.Equal("Local", received[0].Name);
            // The game's intro carries "blaze_0", not the "frost_0" it received, so what it sends
            // is its own looks and not an echo.
            Assert.Equal("blaze_0", received[0].Champion);
        }
    }

    [Fact]
    public void BothRolesCompleteTheReadyHandshakeAndGameMessagesReachTheirHandlers()
    {
        using (Play play = new Play())
        {
            // The game hosts; the other device is its client.
            StartLocalPlayer(play, "neonpulse", GameData.DifficultyLevel.easy);
            bool found = false;
            Matchmaking.Instance.FindOpponent(() => found = true, error => Assert.Fail(error));
            // The intros this client receives are not checked here, so a throwaway list is passed.
            NetworkClient client = JoinAsOtherDevice(play, MatchName("neonpulse_1"), new List<CustomMessages.GameInfo>());
            play.Until(() => found, "the connection");

            bool clientReady = false;
            CustomMessages.NoteStart noteAtClient = null;
            // Handlers are registered before the client's ready goes out, so the host's reply
            // cannot arrive unhandled.
            client.RegisterHandler(CustomMessages.k_ready, msg => clientReady = true);
            client.RegisterHandler(CustomMessages.k_noteStart, msg => noteAtClient = msg.ReadMessage<CustomMessages.NoteStart>());
            client.Send(CustomMessages.k_ready, new CustomMessages.Ready());
            play.Until(() => Matchmaking.Instance.RemoteReady, "the client's ready");
            // The host does not answer the client's ready until its own LocalReady is set.
            Assert.False(clientReady);
            Matchmaking.Instance.LocalReady = true;
            play.Until(() => clientReady, "the host's ready");

            CustomMessages.NoteStart note = new CustomMessages.NoteStart();
            note.NoteIdx = 7;
            note.TimeStamp = 1.25f;
            note.Flick = new Vector2(1f, 0f);
            // NetMessageHandler sends from the game's side in whichever role it holds, here the
            // host. The client's handler reads the NoteStart back field by field.
            NetMessageHandler.SendMessage(CustomMessages.k_noteStart, note);
            play.Until(() => noteAtClient != null, "the note message");
            Assert.Equal(7u, noteAtClient.NoteIdx);
            Assert.Equal(1.25f, noteAtClient.TimeStamp);
            Assert.Equal(1f, noteAtClient.Flick.x);

            CustomMessages.BattleBar atHost = null;
            // The reverse direction: a handler registered through NetMessageHandler on the host
            // receives what the client sends.
            NetMessageHandler.RegisterHandler(CustomMessages.k_battleBar, msg => atHost = msg.ReadMessage<CustomMessages.BattleBar>());
            CustomMessages.BattleBar bar = new CustomMessages.BattleBar();
            bar.Position = 0.3f;
            client.Send(CustomMessages.k_battleBar, bar);
            play.Until(() => atHost != null, "the client's message");
            Assert.Equal(0.3f, atHost.Position);
            // A positive ping shows NetworkTimeSync has measured a round trip over this link.
            Assert.True(NetworkTimeSync.Instance.CurrentPingTime > 0f);
        }
    }

    [Fact]
    public void TheJoinersReadyIsAnsweredByTheHost()
    {
        using (Play play = new Play())
        {
            StartLocalPlayer(play, "neonpulse", GameData.DifficultyLevel.easy);
            NetworkMatch matchmaker = new GameObject("OtherDevice").AddComponent<NetworkMatch>();
            MatchInfo hosted = null;
            matchmaker.CreateMatch(MatchName("neonpulse_1"), 2, true, "", "", "", 1, 1, (ok, info, data) => hosted = data);
            play.Until(() => hosted != null, "the other device's match");
            NetworkServer.RegisterHandler(MsgType.Connect, msg => NetworkServer.SendToClient(msg.conn.connectionId, CustomMessages.k_introMessageID, Looks("Host", "neonpulse_1", 0f)));
            // The host echoes a ready back to the sender, so the game's RemoteReady can only turn
            // true by handling that reply.
            NetworkServer.RegisterHandler(CustomMessages.k_ready, msg => NetworkServer.SendToClient(msg.conn.connectionId, CustomMessages.k_ready, new CustomMessages.Ready()));
            NetworkServer.Listen(hosted, 9000);
            bool found = false;
            Matchmaking.Instance.FindOpponent(() => found = true, error => Assert.Fail(error));
            play.Until(() => found, "the connection");

            Matchmaking.Instance.SendReadyMessage();
            play.Until(() => Matchmaking.Instance.RemoteReady, "the host's answer");
        }
    }

    [Fact]
    public void CleanupDestroysTheHostedMatchAndTheOtherSidesDisconnectClearsTheRoles()
    {
        using (Play play = new Play())
        {
            StartLocalPlayer(play, "neonpulse", GameData.DifficultyLevel.easy);
            // Success is not awaited here; the joiner's received intro below marks the connection
            // instead.
            Matchmaking.Instance.FindOpponent(() => { }, error => Assert.Fail(error));
            List<CustomMessages.GameInfo> received = new List<CustomMessages.GameInfo>();
            NetworkClient client = JoinAsOtherDevice(play, MatchName("neonpulse_1"), received);
            bool dropped = false;
            client.RegisterHandler(MsgType.Disconnect, msg => dropped = true);
            play.Until(() => received.Count == 1, "the connection");

            // Cleanup clears the network roles before any frame runs. The client's drop and the
            // match's removal are waited for afterwards.
            Matchmaking.Instance.Cleanup();
            Assert.False(OnlineSystem.IsNetworkGame);
            play.Until(() => dropped, "the client to be dropped");
            NetworkMatch matchmaker = new GameObject("Lister").AddComponent<NetworkMatch>();
            List<MatchInfoSnapshot> matches = null;
            matchmaker.ListMatches(0, 20, "", true, 1, 1, (ok, info, list) => matches = list);
            play.Until(() => matches != null, "the match list");
            // An empty list shows the hosted match was destroyed and is no longer open to joiners.
            Assert.Empty(matches);

            // Hosting again, the joiner leaves: the game cleans up its side.
            Matchmaking.Instance.FindOpponent(() => { }, error => Assert.Fail(error));
            // Cleared so the wait below counts only the second connection's intro.
            received.Clear();
            client = JoinAsOtherDevice(play, MatchName("neonpulse_1"), received);
            // Waiting on IsServer as well as the intro makes sure the game is hosting again before
            // the joiner leaves.
            play.Until(() => received.Count == 1 && OnlineSystem.IsServer, "the second connection");
            client.Disconnect();
            // The host must notice the remote disconnect on its own, with no Cleanup call from the
            // test.
            play.Until(() => !OnlineSystem.IsNetworkGame, "the host to notice");
        }
    }
}
