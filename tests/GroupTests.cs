/*
 * Drives the game's group flows end to end and checks both what the screens show and what the
 * server holds afterwards. Each test opens a Play and signs in through the login popup as a
 * Facebook user. It then reaches the group screen through CreateGroup or the create-or-join popup.
 * OtherPlayer and OtherMember build a separate BrainCloudClient so a test can act as, or read back
 * as, a second account. Answer turns a direct server call into a blocking step that yields the
 * response's "data". BrainCloudServerStandIn.FailNextCall is placed just before the action whose
 * request must be refused, so where it sits decides which call fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrainCloud;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using Xunit;

/// <summary>
/// Groups through the group screens and the brainCloud stand-in: finding, creating, joining and leaving a
/// group, its leaderboard, members and live challenges. The other player is a BrainCloudClient of the
/// test's own, or the game signed in again as another Facebook user.
/// </summary>
public class GroupTests
{
    /// <summary>
    /// True while any object of type T exists in the scene; Showing&lt;Popup&gt; matches every
    /// popup type derived from Popup, so it is how the helpers require that no popup is open.
    /// </summary>
    private static bool Showing<T>() where T : Popup
    {
        return UnityEngine.Object.FindObjectOfType<T>() != null;
    }

    private static bool At(Play play, string screen)
    {
        // Requires the named screen and no popup at all, so a wait on it ends only once popups
        // have closed, not merely when the screen changed; the null check covers the moments
        // before a game state exists.
        return play.State != null && play.State.GetCurrentScreenName() == screen && !Showing<Popup>();
    }

    /// <summary>Answers the landing screen's login popup with Facebook, as this user.</summary>
    private static void SignIn(Play play, string facebookUser)
    {
        // The Facebook user must be set before "Facebook" is pressed, since that press is what
        // signs in as this user.
        Facebook.Unity.FB.StandInUser(facebookUser, "token");
        play.Until(Showing<LoginPopup>, "the login popup");
        play.Press("Facebook");
        play.Until(() => At(play, "TitleScreen"), "the title screen");
    }

    private static void OpenGroups(Play play)
    {
        // Goes through GroupStatusCheck, which the tests show leading to the create-or-join popup,
        // the sign-in request or the group screen, depending on the player.
        play.State.RequestScreenChange("GroupStatusCheck");
    }

    private static Group CreateGroup(Play play, string name, string area)
    {
        // Expects a signed-in player with no group, because it waits for the create-or-join popup
        // first.
        OpenGroups(play);
        play.Until(Showing<CreateOrJoinGroupPopup>, "the create-or-join popup");
        play.Press("Create");
        play.Until(Showing<CreateGroupPopup>, "the create popup");
        CreateGroupPopup popup = UnityEngine.Object.FindObjectOfType<CreateGroupPopup>();
        TMP_Dropdown location = Inspector.Get<TMP_Dropdown>(popup, "m_locationDropdown");
        // The area must match an option's text exactly; FindIndex gives -1 when no option matches.
        location.value = location.options.FindIndex(option => option.text == area);
        Inspector.Get<TMP_InputField>(popup, "m_groupNameText").Type(name);
        play.Press("Create");
        play.Until(Showing<CreateSuccessPopup>, "the success popup");
        play.Press("OK");
        play.Until(() => At(play, "GroupScreen"), "the group screen");
        // Read only after the group screen is up, so the manager holds the group that was just
        // created.
        return GroupManager.Instance.CurrentGroup;
    }

    private static BrainCloudClient OtherPlayer(Play play)
    {
        // A new anonymous id on every call makes each OtherPlayer a distinct account, created on
        // the spot by passing true to AuthenticateAnonymous.
        BrainCloudClient other = new BrainCloudClient();
        other.AuthenticationService.GenerateAnonymousId();
        Answer(play, ok => other.AuthenticationService.AuthenticateAnonymous(true, ok));
        return other;
    }

    private static BrainCloudClient OtherMember(Play play, Group group)
    {
        BrainCloudClient other = OtherPlayer(play);
        // The returned client is already a member, so later calls on it act as the group's second
        // member.
        Answer(play, ok => other.GroupService.JoinGroup(group.GroupID, ok));
        return other;
    }

    /// <summary>The "data" of the server's answer to the call.</summary>
    private static JSONObject Answer(Play play, Action<SuccessCallback> call)
    {
        // data is set only by the success callback, so a failed call never ends the wait; a
        // response without a "data" field ends it with null.
        JSONObject data = null;
        call((json, cb) => data = new JSONObject(json).GetField("data"));
        play.Until(() => data != null, "the server's answer");
        return data;
    }

    private static List<JSONObject> Challenges(Play play, BrainCloudClient client)
    {
        // Up to 10 GroupChallenge global entities as seen by the given client; an empty list means
        // no challenge is stored.
        return Answer(play, ok => client.GlobalEntityService.GetList("{\"entityType\":\"GroupChallenge\"}", "", 10, ok)).GetField("entityList").list;
    }

    private static List<T> Rows<T>(Play play, string list) where T : Component
    {
        // One entry per child of the named container on the current screen, in sibling order,
        // which the leaderboard test relies on for ranking; a child without T yields null.
        return Inspector.Get<Transform>(play.Screen, list).Cast<Transform>().Select(row => row.GetComponent<T>()).ToList();
    }

    private static ChallengeNotification PostChallenge(Play play, string message)
    {
        // Posting as the signed-in player; the wait for exactly one row assumes the challenge list
        // was empty beforehand.
        play.Press("Challenge");
        play.Until(Showing<ChallengePopup>, "the challenge popup");
        UnityEngine.Object.FindObjectOfType<ChallengePopup>().GetComponentInChildren<TMP_InputField>().Type(message);
        play.Press("Send");
        play.Until(() => Rows<ChallengeNotification>(play, "m_challengeList").Count == 1, "the posted challenge");
        return Rows<ChallengeNotification>(play, "m_challengeList")[0];
    }

    private static CustomMessages.GameInfo Looks(string name, string track)
    {
        // The intro message each side sends on connecting; only Name and Track vary between tests,
        // and the remaining fields are fixed.
        CustomMessages.GameInfo info = new CustomMessages.GameInfo();
        info.Name = name;
        info.Track = track;
        info.Champion = "frost_0";
        info.Character = "rex_0";
        info.Arena = "rooftop_0";
        return info;
    }

    [Fact]
    public void ASignedInPlayerWithoutAGroupIsOfferedToCreateOrJoinOneAndCancelGoesBack()
    {
        using (Play play = new Play())
        {
            // Another account creates a group first, so a group exists while the signed-in player
            // still has none and is offered the popup.
            BrainCloudClient other = OtherPlayer(play);
            Answer(play, ok => other.GroupService.CreateGroup("Rivals", "Group", true, null, "{}", null, null, ok));
            SignIn(play, "fb-1");
            OpenGroups(play);
            play.Until(Showing<CreateOrJoinGroupPopup>, "the create-or-join popup");
            play.Press("Cancel");
            // Cancel leads back to the title rather than to any group screen.
            play.Until(() => At(play, "TitleScreen"), "the title screen");
        }
    }

    [Fact]
    public void CreatingAGroupMakesThePlayerItsLeaderStoresItAndReachesTheGroupScreen()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            Group group = CreateGroup(play, "Beat Squad", "FRANCE");

            Assert.Equal("Beat Squad", group.Name);
            Assert.Equal("FRANCE", group.Area);
            Assert.Equal(Group.GroupRole.Leader, group.MyRole);
            Assert.Equal(PlayerProgression.ProfileID, Assert.Single(group.Members).ID);
            Assert.Equal("Beat Squad", Inspector.Get<TextMeshProUGUI>(play.Screen, "m_groupName").text);
            Assert.Equal("1/20", Inspector.Get<TextMeshProUGUI>(play.Screen, "m_memberCount").text);

            // A separate account reads the group from the server, so these checks cover what was
            // stored, not the local copy: area and openGroup live in the group's custom data,
            // openGroup as the string "OPEN".
            BrainCloudClient other = OtherPlayer(play);
            JSONObject stored = Answer(play, ok => other.GroupService.ReadGroup(group.GroupID, ok));
            Assert.Equal("Beat Squad", stored.GetField("name").str);
            Assert.Equal(PlayerProgression.ProfileID, stored.GetField("ownerId").str);
            Assert.True(stored.GetField("isOpenGroup").b);
            Assert.Equal("FRANCE", stored.GetField("data").GetField("area").str);
            Assert.Equal("OPEN", stored.GetField("data").GetField("openGroup").str);

            play.Press("Back");
            play.Until(() => At(play, "TitleScreen"), "the title screen");
        }
    }

    [Fact]
    public void ASecondPlayerJoinsByPickingTheGroupFromTheListAndTheGroupReadsBackWithBothMembers()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            Group created = CreateGroup(play, "Beat Squad", "ITALY");
            string leader = PlayerProgression.ProfileID;

            // Switches accounts without the popup: back to the title, a new Facebook user, then
            // OnlineSystem.LogIn directly, with a failed sign-in failing the test.
            play.State.RequestScreenChange("TitleScreen");
            Facebook.Unity.FB.StandInUser("fb-2", "token");
            bool signedIn = false;
            OnlineSystem.Instance.LogIn(json => signedIn = true, (reason, error) => Assert.Fail(error), OnlineSystem.AuthenticationMethod.Facebook);
            play.Until(() => signedIn, "the second player's sign-in");
            OpenGroups(play);
            play.Until(Showing<CreateOrJoinGroupPopup>, "the create-or-join popup");
            play.Press("Join");
            // The join list shows each group as a button named after the group.
            play.Until(() => Display.FindButton("Beat Squad") != null, "the group's row");
            play.Press("Beat Squad");
            play.Until(Showing<JoinSuccessPopup>, "the join success popup");
            play.Press("OK");
            play.Until(() => At(play, "GroupScreen"), "the group screen");

            Group joined = GroupManager.Instance.CurrentGroup;
            // ProfileID now belongs to the second player, which is how the leader's id was kept
            // apart.
            Assert.NotEqual(leader, PlayerProgression.ProfileID);
            Assert.Equal(2, joined.NumMembers);
            Assert.Equal("Beat Squad", joined.Name);
            Assert.Equal("ITALY", joined.Area);
            Assert.Equal(Group.GroupRole.Member, joined.MyRole);
            Assert.Equal(Group.GroupRole.Leader, joined.Members.Single(m => m.ID == leader).Role);
            Assert.Equal("2/20", Inspector.Get<TextMeshProUGUI>(play.Screen, "m_memberCount").text);
            // Only the leader may remove members.
            Assert.Null(Display.FindButton("Remove"));

            // The leader is told of the new member.
            Facebook.Unity.FB.StandInUser("fb-1", "token");
            // A separate client signed in as fb-1 reads the leader's incoming events; fromPlayerId
            // must be the joiner, whose id ProfileID now holds.
            BrainCloudClient first = new BrainCloudClient();
            Answer(play, ok => first.AuthenticationService.AuthenticateFacebook("fb-1", "token", false, ok));
            JSONObject told = Assert.Single(Answer(play, ok => first.EventService.GetEvents(true, false, ok)).GetField("incoming_events").list);
            Assert.Equal(PlayerProgression.ProfileID, told.GetField("fromPlayerId").str);
        }
    }

    [Fact]
    public void LeavingGoesToLeftGroupAndThePlayerHasNoGroupAfter()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            CreateGroup(play, "Beat Squad", "SPAIN");
            play.Press("Leave");
            play.Until(() => At(play, "LeaveGroup"), "the leave screen");
            play.Press("Confirm");
            play.Until(() => At(play, "LeftGroup"), "the left screen");
            // The group is cleared locally as soon as the left screen shows.
            Assert.Null(GroupManager.Instance.CurrentGroup);

            // found starts as a non-null Group, so the wait can only end when the server lookup
            // reports no group, proving the leave reached the server too.
            Group found = new Group();
            GroupManager.Instance.GetCurrentPlayerGroup(group => found = group, error => Assert.Fail(error));
            play.Until(() => found == null, "the player's group");
            play.Press("OK");
            play.Until(() => At(play, "TitleScreen"), "the title screen");
        }
    }

    [Fact]
    public void AnAnonymousPlayerIsAskedToSignInFirstAndMayDecline()
    {
        using (Play play = new Play())
        {
            play.Until(Showing<LoginPopup>, "the login popup");
            // Signing in anonymously is what later triggers the sign-in request instead of the
            // create-or-join popup.
            play.Press("Anonymous");
            play.Until(() => At(play, "TitleScreen"), "the title screen");

            OpenGroups(play);
            play.Until(Showing<GroupAuthenticatePopup>, "the sign-in request");
            play.Press("Cancel");
            play.Until(() => At(play, "TitleScreen"), "the title screen again");

            // Set before the second attempt, because accepting the request leads to the login
            // popup and its Facebook button.
            Facebook.Unity.FB.StandInUser("fb-1", "token");
            OpenGroups(play);
            play.Until(Showing<GroupAuthenticatePopup>, "the sign-in request");
            play.Press("SignIn");
            play.Until(Showing<LoginPopup>, "the login popup");
            play.Press("Facebook");
            // After signing in from the request, the flow carries straight on to the
            // create-or-join popup without reopening the groups.
            play.Until(Showing<CreateOrJoinGroupPopup>, "the create-or-join popup");
            Assert.Equal(OnlineSystem.AuthenticationMethod.Facebook, PlayerProgression.AuthenticationMethod);
        }
    }

    [Fact]
    public void TheLeaderboardEntryIsCreatedThenUpdatedFromTheLatestGroupOnAVersionMismatchAndPagedByLevelThenWins()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            // made counts successful entry callbacks; entries are created in the order 12, 25, 3,
            // unlike the expected ranking, so the order seen later comes from the board.
            int made = 0;
            // The leaderboard's own test data: index 25 is level 3 with 250 wins, 12 level 2 with 120, 3 level 1 with 30.
            foreach (int index in new[] { 12, 25, 3 })
            {
                new GroupLeaderboard().CreateLeaderboardEntry("g" + index, "Group " + index, () => made++, error => Assert.Fail(error), true, index);
            }
            play.Until(() => made == 3, "the other groups' entries");
            Group group = CreateGroup(play, "Beat Squad", "SPAIN");

            // Another member's win reached the group's data; this device still has level 1 and no wins.
            Group won = new Group();
            won.Area = "SPAIN";
            won.NumWins = 130;
            won.Level = 2;
            // Writes level 2 with 130 wins into the group's data through the game's own client,
            // while the local group still has none.
            Answer(play, ok => BrainCloudWrapper.GetBC().GroupService.UpdateGroupData(group.GroupID, -1, won.SerialiseCustomData().ToString(), ok));
            bool updated = false;
            GroupLeaderboard board = new GroupLeaderboard();
            board.UpdateGroupLeaderboardEntry(group.GroupID, group.Name, () => updated = true, error => Assert.Fail(error));
            // The entity's update (the call after the lookup) finds another version.
            BrainCloudServerStandIn.FailNextCall(ReasonCodes.ENTITY_VERSION_MISMATCH);
            play.Until(() => updated, "the leaderboard update");
            // The log line shows the mismatch branch ran, and the current group's 130 wins show
            // the group was read again from the server rather than kept from the local copy with
            // 0.
            Assert.True(play.LogHas("Version mismatch"));
            Assert.Equal(130, GroupManager.Instance.CurrentGroup.NumWins);

            // The same board then updates a team with no entry yet; Beat Squad's entry stays its own.
            BrainCloudClient other = OtherPlayer(play);
            // Rivals comes from another account; either callback ends the wait, so the outcome of
            // this update is not checked, only that the board below still has four rows and Beat
            // Squad's own values.
            string rivals = Answer(play, ok => other.GroupService.CreateGroup("Rivals", "Group", true, null, "{}", null, null, ok)).GetField("groupId").str;
            bool answered = false;
            board.UpdateGroupLeaderboardEntry(rivals, "Rivals", () => answered = true, error => answered = true);
            play.Until(() => answered, "the other team's update");

            OpenGroups(play);
            // Four rows are the three created entries plus Beat Squad, so Rivals has no row.
            play.Until(() => At(play, "GroupScreen") && Rows<LeaderboardEntry>(play, "m_leaderboardList").Count == 4, "the leaderboard page");
            List<LeaderboardEntry> rows = Rows<LeaderboardEntry>(play, "m_leaderboardList");
            // Sorted by level, then wins: Group 25 at level 3 first; Beat Squad at 130 and Group
            // 12 at 120 share level 2, so Beat Squad comes before Group 12; Group 3 at level 1 is
            // last.
            Assert.Equal(new[] { "Group 25", "Beat Squad", "Group 12", "Group 3" }, rows.Select(r => Inspector.Get<TextMeshProUGUI>(r, "m_nameText").text));
            Assert.Equal(new[] { "3", "2", "2", "1" }, rows.Select(r => Inspector.Get<TextMeshProUGUI[]>(r, "m_levelText")[0].text));
            Assert.Equal("130", Inspector.Get<TextMeshProUGUI>(rows[1], "m_numDiscsText").text);
            // The player's own group row is tinted, and other rows stay white.
            Assert.Equal(new Color(1f, 0.8f, 0.2f), rows[1].GetComponent<UnityEngine.UI.Image>().color);
            Assert.Equal(Color.white, rows[0].GetComponent<UnityEngine.UI.Image>().color);
        }
    }

    [Fact]
    public void AChallengePostedByAnotherMemberIsShownAndAcceptingJoinsItsMatchAsALiveChallenge()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            Group group = CreateGroup(play, "Beat Squad", "SPAIN");
            BrainCloudClient other = OtherMember(play, group);

            // The other member's device hosts the challenge's match and posts it for the group.
            NetworkMatch matchmaker = new GameObject("OtherDevice").AddComponent<NetworkMatch>();
            MatchInfo hosted = null;
            matchmaker.CreateMatch(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("ironrhythm_3")), 2, false, "", "", "", 0, 1, (ok, info, data) => hosted = data);
            play.Until(() => hosted != null, "the other device's match");
            NetworkServer.RegisterHandler(MsgType.Connect, msg => NetworkServer.SendToClient(msg.conn.connectionId, CustomMessages.k_introMessageID, Looks("Host", "ironrhythm_3")));
            NetworkServer.Listen(hosted, 9000);
            // The challenge entity carries the group id, the match's network id as a decimal
            // string and the message; another member created it, so the signed-in player gets no
            // cancel button.
            JSONObject challenge = new JSONObject();
            challenge.AddField("groupId", group.GroupID);
            challenge.AddField("networkId", ((ulong)hosted.networkId).ToString());
            challenge.AddField("message", "Beat me");
            Answer(play, ok => other.GlobalEntityService.CreateEntity("GroupChallenge", -1, null, challenge.ToString(), ok));

            OpenGroups(play);
            play.Until(() => At(play, "GroupScreen") && Rows<ChallengeNotification>(play, "m_challengeList").Count == 1, "the challenge");
            Assert.Equal("Beat me", Rows<ChallengeNotification>(play, "m_challengeList")[0].Message);
            Assert.Null(Display.FindButton("CancelChallenge"));
            // Accepting joins the hosted match as a client and starts a live challenge on the
            // host's track.
            play.Press("AcceptChallenge");
            play.Until(() => play.State.name == "Gameplay" && play.Screen != null && play.Screen.name == "Battle", "the match");
            Assert.Equal(GameData.GameMode.LiveChallenge, GameData.Instance.CurrentMode);
            Assert.True(OnlineSystem.IsClient);
            Assert.Equal(new AssetID("ironrhythm"), GameData.Instance.CurrentTrack);
        }
    }

    [Fact]
    public void TheOwnersChallengeIsStoredWithItsMatchAndMessageAndItsCancelRemovesIt()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            CreateGroup(play, "Beat Squad", "SPAIN");
            ChallengeNotification row = PostChallenge(play, "Beat me");
            Assert.Equal("Beat me", row.Message);
            Assert.Null(Display.FindButton("AcceptChallenge"));
            // Posting makes this device the match host, and the poster gets no accept button for
            // their own challenge.
            Assert.True(OnlineSystem.IsServer);

            BrainCloudClient other = OtherPlayer(play);
            JSONObject stored = Assert.Single(Challenges(play, other)).GetField("data");
            Assert.Equal("Beat me", stored.GetField("message").str);
            // The stored networkId must equal the matchmaker's current match id, written as a
            // decimal number.
            NetworkID match = Inspector.Get<NetworkID>(Matchmaking.Instance, "m_networkMatchID");
            Assert.Equal(((ulong)match).ToString(), stored.GetField("networkId").str);

            // A refused cancel leaves the challenge, and the owner may cancel it again.
            BrainCloudServerStandIn.FailNextCall(ReasonCodes.CLIENT_NETWORK_ERROR_TIMEOUT, 900);
            // Only the first press meets the failure, which is logged while the row stays; the
            // second press goes through.
            play.Press("CancelChallenge");
            play.Until(() => play.LogHas("Group screen request failed"), "the refused cancel");
            play.Press("CancelChallenge");
            // A destroyed Unity object compares equal to null, so row == null means the row was
            // destroyed.
            play.Until(() => row == null && Rows<ChallengeNotification>(play, "m_challengeList").Count == 0, "the challenge to go");
            // The entity is gone for other accounts too, and the host's network game has ended.
            Assert.Empty(Challenges(play, other));
            Assert.False(OnlineSystem.IsNetworkGame);
        }
    }

    [Fact]
    public void WhenAMemberJoinsTheOwnersChallengeItLeavesTheListAndStartsAsALiveChallenge()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            CreateGroup(play, "Beat Squad", "SPAIN");
            PostChallenge(play, "Beat me");

            NetworkMatch matchmaker = new GameObject("OtherDevice").AddComponent<NetworkMatch>();
            MatchInfo joined = null;
            // The joining device uses the match id the owner's post created, then introduces
            // itself on a neonpulse track and records the track in the host's reply.
            matchmaker.JoinMatch(Inspector.Get<NetworkID>(Matchmaking.Instance, "m_networkMatchID"), "", "", "", 0, 1, (ok, info, data) => joined = data);
            play.Until(() => joined != null, "joining the match");
            NetworkClient client = new NetworkClient();
            string hostTrack = null;
            client.RegisterHandler(MsgType.Connect, msg => client.Send(CustomMessages.k_introMessageID, Looks("Joiner", "neonpulse_1")));
            client.RegisterHandler(CustomMessages.k_introMessageID, msg => hostTrack = msg.ReadMessage<CustomMessages.GameInfo>().Track);
            client.Connect(joined);

            // The match is on a track the poster has, which the joiner plays too.
            play.Until(() => play.State.name == "Gameplay" && play.Screen != null && play.Screen.name == "Battle", "the match");
            // The host's reply names a track from the joiner's neonpulse family.
            Assert.StartsWith("neonpulse_", hostTrack);
            Assert.Equal(GameData.GameMode.LiveChallenge, GameData.Instance.CurrentMode);
            Assert.True(OnlineSystem.IsServer);
            // The challenge match is marked accepted and its entity is removed, so no other member
            // can still join it.
            Assert.Equal(ChallengeMatch.State.accepted, OnlineSystem.Instance.CurrentChallengeMatch.CurrentState);
            Assert.Empty(Challenges(play, OtherPlayer(play)));
        }
    }

    [Fact]
    public void ALeaderRemovesAMemberOnlyAfterConfirming()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            Group group = CreateGroup(play, "Beat Squad", "SPAIN");
            BrainCloudClient other = OtherMember(play, group);
            OpenGroups(play);
            // Two member rows, the leader and the member who just joined.
            play.Until(() => At(play, "GroupScreen") && Rows<RectTransform>(play, "m_memberList").Count == 2, "both members");

            play.Press("Remove");
            play.Until(Showing<ConfirmMemberActionPopup>, "the confirmation");
            // Cancelling the confirmation must leave both members in place.
            play.Press("Cancel");
            play.Until(() => !Showing<Popup>(), "the confirmation to close");
            Assert.Equal(2, GroupManager.Instance.CurrentGroup.NumMembers);

            play.Press("Remove");
            play.Until(Showing<ConfirmMemberActionPopup>, "the confirmation");
            play.Press("Confirm");
            play.Until(() => GroupManager.Instance.CurrentGroup.NumMembers == 1, "the member to go");
            Assert.Equal("1/20", Inspector.Get<TextMeshProUGUI>(play.Screen, "m_memberCount").text);
            // The removed account's own group list is empty, so the removal reached the server.
            Assert.Equal(0, Answer(play, ok => other.GroupService.GetMyGroups(ok)).GetField("groups").Count);
        }
    }

    [Fact]
    public void AnExpiredSessionSignsInAgainAndTheGroupLookupCarriesOn()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            // Every session ends here, so the lookup behind the groups button first meets an
            // expired session.
            BrainCloudServerStandIn.ExpireSessions();
            OpenGroups(play);
            play.Until(Showing<CreateOrJoinGroupPopup>, "the create-or-join popup");
            // The popup appearing and the client being authenticated show the session was renewed
            // and the lookup carried on.
            Assert.True(BrainCloudWrapper.GetBC().IsAuthenticated());
        }
    }

    [Fact]
    public void ARefusedLookupJoinOrLeaveGoesToTheTitle()
    {
        using (Play play = new Play())
        {
            BrainCloudClient other = OtherPlayer(play);
            // A group from another account gives the join list a row to press.
            Answer(play, ok => other.GroupService.CreateGroup("Rivals", "Group", true, null, "{}", null, null, ok));
            SignIn(play, "fb-1");
            // The first request after this is the group lookup, so the failure lands there.
            BrainCloudServerStandIn.FailNextCall(ReasonCodes.CLIENT_NETWORK_ERROR_TIMEOUT, 900);
            OpenGroups(play);
            play.Until(() => At(play, "TitleScreen") && play.LogHas("Get current group failed"), "the title after the lookup");

            OpenGroups(play);
            play.Until(Showing<CreateOrJoinGroupPopup>, "the create-or-join popup");
            play.Press("Join");
            play.Until(() => Display.FindButton("Rivals") != null, "the other group's row");
            // Set once the list is shown, so the failure lands on the join request rather than the
            // listing.
            BrainCloudServerStandIn.FailNextCall(ReasonCodes.GROUP_CLOSED, 403);
            play.Press("Rivals");
            play.Until(() => At(play, "TitleScreen") && play.LogHas("Group join failed"), "the title after the join");

            Group group = CreateGroup(play, "Beat Squad", "SPAIN");
            play.Press("Leave");
            play.Until(() => At(play, "LeaveGroup"), "the leave screen");
            // The failure lands on the leave request.
            BrainCloudServerStandIn.FailNextCall(ReasonCodes.CLIENT_NETWORK_ERROR_TIMEOUT, 900);
            play.Press("Confirm");
            play.Until(() => At(play, "TitleScreen"), "the title after the leave");
            // Assert.Same checks that the manager still holds the very same group object after the
            // refused leave.
            Assert.Same(group, GroupManager.Instance.CurrentGroup);
        }
    }

    [Fact]
    public void AnotherMembersChangeShowsOnTheOpenGroupScreenWithinAPollAndThePlayersChangesAreSentToTheOthers()
    {
        using (Play play = new Play())
        {
            SignIn(play, "fb-1");
            Group group = CreateGroup(play, "Beat Squad", "SPAIN");
            // The other member's device joins and tells the group.
            BrainCloudClient other = OtherMember(play, group);
            // The other member tells the signed-in player that the group's data changed, naming
            // the group.
            Answer(play, ok => other.EventService.SendEvent(PlayerProgression.ProfileID, "GroupDataDirty", "{\"groupId\":\"" + group.GroupID + "\"}", false, ok));
            // After 5.5 seconds the open screen must show both members, and the signed-in player's
            // incoming events must be empty, so the event was picked up and cleared within that
            // time.
            play.Seconds(5.5f);
            Assert.Equal(2, Rows<RectTransform>(play, "m_memberList").Count);
            Assert.Equal(0, Answer(play, ok => BrainCloudWrapper.GetBC().EventService.GetEvents(true, false, ok)).GetField("incoming_events").Count);

            // Posting a challenge changes the group's data, so the other member must get exactly
            // one GroupDataDirty event naming this group.
            PostChallenge(play, "Beat me");
            JSONObject sent = Assert.Single(Answer(play, ok => other.EventService.GetEvents(true, false, ok)).GetField("incoming_events").list);
            Assert.Equal("GroupDataDirty", sent.GetField("eventType").str);
            Assert.Equal(group.GroupID, sent.GetField("eventData").GetField("groupId").str);
        }
    }
}
