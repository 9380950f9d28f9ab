/*
 * Runs the FindingOpponent screen against a signed-in BrainCloud session to check its order of
 * choice. An open live match comes first, then a recorded run of the same track by another player,
 * then a match with no run. StoreRun writes runs as global entities from chosen accounts,
 * OtherPlayer makes a second anonymous account, and Random.InitState fixes which page of results
 * is drawn. The tests follow the chosen opponent into Gameplay, check what GameData took from it,
 * and follow local runs being stored and raced by the next player.
 */
using System.Collections.Generic;
using BrainCloud;
using BrainCloud.Common;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using Xunit;

/// <summary>Finding an opponent: a live duel first, else a race against another player's recorded run.</summary>
public class RaceTests
{
    /// <summary>
    /// Progression is loaded before signing in. Afterwards the shared GameData is set to an easy
    /// neonpulse OnlineDuel, which every search below looks for.
    /// </summary>
    private static void SignIn(Play play, OnlineSystem.AuthenticationMethod method = OnlineSystem.AuthenticationMethod.Anonymous)
    {
        play.Frames(1);
        PlayerProgression.Load();
        bool signedIn = false;
        OnlineSystem.Instance.LogIn(response => signedIn = true, (reason, error) => Assert.Fail(error), method);
        play.Until(() => signedIn, "the sign-in");
        GameData.Instance.CurrentMode = GameData.GameMode.OnlineDuel;
        GameData.Instance.CurrentTrack = new AssetID("neonpulse");
        GameData.Instance.Difficulty = GameData.DifficultyLevel.easy;
    }

    /// <summary>Another player's run of the track, stored on the server as a race is.</summary>
    private static string StoreRun(Play play, BrainCloudClient owner, AssetID track, string champion, GameData.HitQuality quality, string entityType = "track")
    {
        // Each run holds two tap inputs of the given quality, at 3 and 4.6 seconds, using the
        // input count as each index (0, then 1). The replay tests see these as the first two hits.
        PlayerTrackRecord run = new PlayerTrackRecord(track, null);
        run.Name = "Racer";
        run.CharacterID = new AssetID("rex");
        run.ChampionID = new AssetID(champion);
        run.ArenaID = new AssetID("rooftop");
        foreach (float time in new[] { 3f, 4.6f })
        {
            run.Add(run.Inputs.Count, PlayerTrackRecord.PlayerInput.Type.Tap, quality, time, time);
        }
        string id = null;
        // The run is stored as a global entity of entityType through the passed client's session,
        // with a read-write ACL. The wait then returns the entityId read from data.entityId in the
        // response.
        owner.GlobalEntityService.CreateEntity(entityType, -1, new ACL(ACL.Access.ReadWrite).ToJsonString(), run.Serialise().ToString(),
            (json, cb) => id = new JSONObject(json).GetField("data").GetField("entityId").str);
        play.Until(() => id != null, "the stored run");
        return id;
    }

    private static BrainCloudClient OtherPlayer(Play play)
    {
        BrainCloudClient other = new BrainCloudClient();
        // A fresh anonymous id makes this a separate account from the game's session, so its runs
        // count as another player's.
        other.AuthenticationService.GenerateAnonymousId();
        bool done = false;
        other.AuthenticationService.AuthenticateAnonymous(true, (json, cb) => done = true);
        play.Until(() => done, "the other player's sign-in");
        return other;
    }

    [Fact]
    public void AnOpenLiveMatchStartsGameplayAgainstTheLiveOpponentStillConnected()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            NetworkMatch matchmaker = new GameObject("OtherDevice").AddComponent<NetworkMatch>();
            MatchInfo hosted = null;
            // The name matches what the game builds for easy neonpulse, so the search finds this
            // match before any run is considered.
            matchmaker.CreateMatch(NetworkTests.MatchName("neonpulse_1"), 2, true, "", "", "", 1, 1, (ok, info, data) => hosted = data);
            play.Until(() => hosted != null, "the other device's match");
            CustomMessages.GameInfo looks = new CustomMessages.GameInfo { Name = "Live", Track = "neonpulse_1", Champion = "frost_0", Character = "rex_0", Arena = "rooftop_0" };
            NetworkServer.RegisterHandler(MsgType.Connect, msg => NetworkServer.SendToClient(msg.conn.connectionId, CustomMessages.k_introMessageID, looks));
            NetworkServer.Listen(hosted, 9000);

            play.State.RequestScreenChange("FindingOpponent");
            play.Until(() => play.State.name == "Gameplay", "the match");
            // No recorded run is loaded when a live opponent is found.
            Assert.Null(GameData.Instance.RecordedPlayerData);
            play.Until(() => BattleTests.Player(0) != null, "the players");
            // Player 0 is the live opponent, driven over the network.
            Assert.IsType<RemoteNetworkPlayer>(BattleTests.Player(0));
            // Sixty frames later the game is still a client, so the link to the live opponent has
            // not been dropped.
            play.Frames(60);
            Assert.True(OnlineSystem.IsClient);
        }
    }

    [Fact]
    public void WithNoLiveMatchAnotherPlayersUnplayedRunOfTheTrackIsRacedAndReplayed()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            BrainCloudClient other = OtherPlayer(play);
            string played = StoreRun(play, other, new AssetID("neonpulse", AssetID.Version.a), "volt", GameData.HitQuality.Good);
            StoreRun(play, other, new AssetID("neonpulse", AssetID.Version.b), "tide", GameData.HitQuality.Good);
            StoreRun(play, BrainCloudWrapper.GetBC(), new AssetID("neonpulse", AssetID.Version.a), "edge", GameData.HitQuality.Good);
            string raced = StoreRun(play, other, new AssetID("neonpulse", AssetID.Version.a), "frost", GameData.HitQuality.Perfect);
            // Marking the volt run as played leaves the frost run as the only unplayed one of the
            // two that count.
            GameData.Instance.PlayedRecordings.Add(played);
            List<GameData.HitQuality> hits = BattleTests.Hits(0);

            // Two runs count (the other track variant and the player's own don't); the second page is drawn.
            Random.InitState(0);
            play.State.RequestScreenChange("FindingOpponent");
            play.Until(() => play.State.name == "Gameplay", "the race");
            Assert.Equal("Racer", GameData.Instance.RecordedPlayerData.Name);
            Assert.Equal(new AssetID("frost"), GameData.Instance.Champions[0]);
            Assert.Equal(new AssetID("rex"), GameData.Instance.Characters[0]);
            Assert.Equal(new AssetID("rooftop"), GameData.Instance.Arenas[0]);
            // The raced run's id is appended after the one already played.
            Assert.Equal(new[] { played, raced }, GameData.Instance.PlayedRecordings);

            play.Until(() => hits.Count >= 3, "the replayed notes");
            // The two recorded Perfect taps replay as hits; the third note, absent from the
            // recording, counts as a Miss.
            Assert.Equal(new[] { GameData.HitQuality.Perfect, GameData.HitQuality.Perfect, GameData.HitQuality.Miss }, hits.GetRange(0, 3));

            // Both runs played now: the next search rejects the one it draws and races nobody's run.
            play.Game.RequestStateChange("FrontEnd");
            play.Frames(2);
            play.State.RequestScreenChange("FindingOpponent");
            play.Until(() => play.State.name == "Gameplay", "the match without a run");
            Assert.Null(GameData.Instance.RecordedPlayerData);
        }
    }

    [Fact]
    public void WithNoRunOrAFailingServerTheScreenStillMovesOnToGameplay()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            // With no stored run, the search falls back straight to a match with no recording.
            play.State.RequestScreenChange("FindingOpponent");
            play.Until(() => play.State.name == "Gameplay", "the match without a run");
            Assert.Null(GameData.Instance.RecordedPlayerData);
        }
        using (Play play = new Play())
        {
            SignIn(play);
            StoreRun(play, OtherPlayer(play), new AssetID("neonpulse", AssetID.Version.a), "frost", GameData.HitQuality.Perfect);
            play.State.RequestScreenChange("FindingOpponent");
            // The server goes offline only after 10.5 seconds of searching, so this case covers a
            // failure that comes late.
            play.Seconds(10.5f);
            BrainCloudServerStandIn.Offline = true;
            play.Until(() => play.State.name == "Gameplay", "the match after the server failed");
        }
        using (Play play = new Play())
        {
            // The count answers; the page request then fails.
            SignIn(play);
            StoreRun(play, OtherPlayer(play), new AssetID("neonpulse", AssetID.Version.a), "frost", GameData.HitQuality.Perfect);
            play.State.RequestScreenChange("FindingOpponent");
            // Waiting on this log line pins the failure to the page request that follows the
            // count.
            play.Until(() => play.LogHas("Found at least one track"), "the count");
            BrainCloudServerStandIn.Offline = true;
            play.Until(() => play.State.name == "Gameplay", "the match after the page failed");
        }
    }

    [Fact]
    public void ARaceStoresTheLocalRunWhichTheNextRaceFinds()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            StoreRun(play, OtherPlayer(play), new AssetID("neonpulse", AssetID.Version.a), "frost", GameData.HitQuality.Perfect);
            play.State.RequestScreenChange("FindingOpponent");
            play.Until(() => play.State.name == "Gameplay", "the race");
            play.Until(() => play.Screen.name == "Battle", "the battle");
            Track track = Object.FindObjectOfType<Track>();
            BattleTests.UntilTrackTime(play, track, 3f);
            BattleTests.Tap(play, BattleTests.LocalLane);
            // The log line shows the local run has reached the server before the profile changes.
            play.Until(() => play.LogHas("Stored the recorded run"), "the run to be stored");
            string firstProfile = PlayerProgression.ProfileID;

            // Someone else on this device races next, and finds that run.
            play.Game.RequestStateChange("FrontEnd");
            play.Frames(2);
            // Deleting the saved anonymous id and clearing ProfileID force a new anonymous account
            // on the next sign-in, which the NotEqual below checks.
            PlayerPrefs.DeleteKey("AnonymousID");
            PlayerProgression.ProfileID = "";
            SignIn(play);
            Assert.NotEqual(firstProfile, PlayerProgression.ProfileID);
            // Cleared so neither stored run is skipped as already played.
            GameData.Instance.PlayedRecordings.Clear();
            List<GameData.HitQuality> hits = BattleTests.Hits(0);
            // The first run and the stored one count; the second page (the stored run) is drawn.
            Random.InitState(0);
            play.State.RequestScreenChange("FindingOpponent");
            play.Until(() => play.State.name == "Gameplay", "the next race");
            // The run raced now is the one the first player stored, told apart from the frost run
            // by its blaze champion.
            Assert.Equal(new AssetID("blaze"), GameData.Instance.RecordedPlayerData.ChampionID);
            play.Until(() => hits.Count >= 1, "the replayed run");
            // The first replayed hit is the tap made at 3 seconds in the first race.
            Assert.Equal(GameData.HitQuality.Perfect, hits[0]);
        }
    }

    [Fact]
    public void WithNoOpponentOrRunTheMatchAgainstTheAIIsRecordedAndTheNextPlayerRacesIt()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            // Another kind of entity on the track is neither counted nor raced.
            StoreRun(play, OtherPlayer(play), new AssetID("neonpulse", AssetID.Version.a), "frost", GameData.HitQuality.Perfect, "GroupLeaderboardEntry");
            // FindingOpponent is given as StartMatch's way in, so the match comes through the
            // search, which here finds neither a live match nor a run.
            Track track = BattleTests.StartMatch(play, GameData.GameMode.OnlineDuel, setUp: false, start: () => play.State.RequestScreenChange("FindingOpponent"));
            Assert.Null(GameData.Instance.RecordedPlayerData);
            // A run without a tap is stored and raced too.
            BattleTests.UntilTrackTime(play, track, 3f);
            // Forcing the bar to 0 ends the match as a win for the local player, which the DiscUp
            // popup and one disc confirm.
            Object.FindObjectOfType<BattleBar>().NormalisedPosition = 0f;
            Assert.Contains(PopupType.DiscUp, RewardTests.CollectUntilFrontEnd(play));
            Assert.Equal(1, PlayerProgression.NumDiscs);

            // Another player on the device, signed in with its account, races that run and loses a disc.
            Social.StandInLocalUser("gc-2", "Second");
            SignIn(play, OnlineSystem.AuthenticationMethod.GameCenter);
            BattleTests.StartMatch(play, GameData.GameMode.OnlineDuel, setUp: false, start: () => play.State.RequestScreenChange("FindingOpponent"));
            Assert.Equal(new AssetID("blaze"), GameData.Instance.RecordedPlayerData.ChampionID);
            // With the bar at 1 this race is lost, and the disc count reads 0 after the DiscDown
            // popup.
            Object.FindObjectOfType<BattleBar>().NormalisedPosition = 1f;
            Assert.Contains(PopupType.DiscDown, RewardTests.CollectUntilFrontEnd(play));
            Assert.Equal(0, PlayerProgression.NumDiscs);
        }
    }
}
