/*
 * Drives the running game through the Play helper to check sign-in, the cloud save, the player's
 * name and profile, server session handling and analytics. Play.Until waits for a condition and
 * names what it waits for, Press clicks a named button, and Frames lets a few frames run. The
 * helpers share static state with the tests: PlayerProgression, OnlineSystem.Instance, the
 * BrainCloudWrapper client and PlayerPrefs. SignIn must be called while the landing flow is still
 * opening, because it first waits for the login popup. The other helpers assume a signed-in
 * client.
 */
using BrainCloud;
using Firebase.Analytics;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The landing flow's sign-in, the cloud save, the name and profile, server events and analytics.</summary>
public class SignInTests
{
    /// <summary>
    /// Unity's FindObjectOfType also finds subclasses, so Showing&lt;Popup&gt;() is true while any
    /// popup is open.
    /// </summary>
    private static bool Showing<T>() where T : Popup
    {
        return Object.FindObjectOfType<T>() != null;
    }

    /// <summary>
    /// The null checks come first and short-circuit, so polling before the game has built its state
    /// does not throw. A title screen with a popup over it does not count.
    /// </summary>
    private static bool AtTitle(Play play)
    {
        return play.Game != null && play.State != null && play.State.GetCurrentScreenName() == "TitleScreen" && !Showing<Popup>();
    }

    /// <summary>Stays anonymous in the landing screen's login popup, then signs in anonymously.</summary>
    private static void SignIn(Play play)
    {
        play.Until(Showing<LoginPopup>, "the login popup");
        play.Press("Anonymous");
        play.Until(() => AtTitle(play), "the title screen");
        LogInAnonymously(play);
    }

    /// <summary>
    /// Waits on a flag that only the success callback sets; a failed sign-in fails the test. SignIn
    /// calls it, and so does the round-trip test after sessions expire, to sign the same device
    /// back in.
    /// </summary>
    private static void LogInAnonymously(Play play)
    {
        bool signedIn = false;
        OnlineSystem.Instance.LogIn(response => signedIn = true, (reason, error) => Assert.Fail(error), OnlineSystem.AuthenticationMethod.Anonymous);
        play.Until(() => signedIn, "the sign-in");
    }

    /// <summary>
    /// Reads data.playerName straight from the server's player state rather than from
    /// PlayerProgression, so it shows what was actually uploaded.
    /// </summary>
    private static string ServerName(Play play)
    {
        string name = null;
        BrainCloudWrapper.GetBC().PlayerStateService.ReadPlayerState((json, cb) => name = new JSONObject(json).GetField("data").GetField("playerName").str);
        play.Until(() => name != null, "the player's state");
        return name;
    }

    /// <summary>
    /// Any download error fails the test; otherwise this blocks until the completion callback runs.
    /// </summary>
    private static void Download(Play play)
    {
        bool done = false;
        OnlineSystem.Instance.DownloadPlayerData(() => done = true, error => Assert.Fail(error));
        play.Until(() => done, "the cloud save");
    }

    [Fact]
    public void AnonymousSignInKeepsItsPlayerAndTheCloudSaveRoundTripsProgression()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            string profile = PlayerProgression.ProfileID;
            Assert.Equal(BrainCloudWrapper.GetBC().AuthenticationService.ProfileId, profile);
            Assert.True(BrainCloudWrapper.GetBC().IsAuthenticated());
            // The profile ID has been written into the local PlayerPrefs save as well as onto the
            // client.
            Assert.Contains(profile, PlayerPrefs.GetString("PlayerProgression", ""));

            BrainCloudServerStandIn.ExpireSessions();
            LogInAnonymously(play);
            // After every session is expired, a fresh anonymous sign-in must land on the same
            // profile, so the anonymous identity outlives the session.
            Assert.Equal(profile, PlayerProgression.ProfileID);

            // The first download finds no cloud save and makes one; changes are uploaded when saved.
            PlayerProgression.Gold = 320;
            Download(play);
            PlayerProgression.Gold = 400;
            PlayerProgression.Name = "Ace";
            MessageSystem.Send(Message.SaveDataChanged);
            play.Frames(3);
            // An empty object wipes local progression, so 400 and the name asserted after the next
            // Download can only have come from the cloud save.
            PlayerProgression.Deserialise(new JSONObject(JSONObject.Type.OBJECT));
            Download(play);
            Assert.Equal(400, PlayerProgression.Gold);
            Assert.Equal("Ace", PlayerProgression.Name);
            Assert.Equal(OnlineSystem.AuthenticationMethod.Anonymous, PlayerProgression.AuthenticationMethod);
        }
    }

    [Theory]
    [InlineData("Facebook")]
    [InlineData("GameCenter")]
    public void ARefusedPlatformSignInOffersRetryWhichShowsTheLoginPopupAgain(string method)
    {
        using (Play play = new Play())
        {
            play.Until(Showing<LoginPopup>, "the login popup");
            play.Press(method);
            play.Until(Showing<LoginFailedPopup>, "the login failed popup");
            play.Press("Retry");
            play.Until(Showing<LoginPopup>, "the login popup again");
            // Retry only reopens the popup; no session is created.
            Assert.False(BrainCloudWrapper.GetBC().IsAuthenticated());

            // Going on anonymously, the lost session is signed in again anonymously, not with the refused method.
            play.Press("Anonymous");
            play.Until(() => AtTitle(play), "the title screen");
            play.Press("Profile");
            // The rank is filled from a server request, so non-empty text proves that call went
            // through on the anonymous session.
            play.Until(() => Inspector.Get<TextMeshProUGUI>(play.Screen, "m_playerRank").text != "", "the rank");
            Assert.Equal(OnlineSystem.AuthenticationMethod.Anonymous, OnlineSystem.Instance.CurrentAuthenticationMethod);
        }
    }

    [Fact]
    public void AFacebookSignInFromGroupsAfterPlayingAnonymouslySavesToTheFacebookProfile()
    {
        using (Play play = new Play())
        {
            // Facebook is refused at first; going on anonymously downloads the anonymous cloud save.
            play.Until(Showing<LoginPopup>, "the login popup");
            play.Press("Facebook");
            play.Until(Showing<LoginFailedPopup>, "the login failed popup");
            play.Press("Anonymous");
            // Waiting for a non-empty ProfileID makes sure the anonymous profile is in place
            // before it is recorded.
            play.Until(() => AtTitle(play) && PlayerProgression.ProfileID != "", "the title screen");
            string anonymous = PlayerProgression.ProfileID;

            // From here the Facebook sign-in is given user fb-1 with a token, so the second
            // Facebook press succeeds where the first was refused.
            Facebook.Unity.FB.StandInUser("fb-1", "token");
            play.Press("Groups");
            play.Until(Showing<GroupAuthenticatePopup>, "the sign-in request");
            play.Press("SignIn");
            play.Until(Showing<LoginPopup>, "the login popup");
            play.Press("Facebook");
            play.Until(Showing<CreateOrJoinGroupPopup>, "the create-or-join popup");
            // Moving to Facebook switches PlayerProgression to a different profile.
            Assert.NotEqual(anonymous, PlayerProgression.ProfileID);

            PlayerProgression.Name = "Ace";
            play.Frames(3);
            // The new name's save must upload under the Facebook profile without logging an upload
            // failure.
            Assert.False(play.LogHas("Failed to upload"));
            JSONObject saves = null;
            BrainCloudWrapper.GetBC().EntityService.GetEntitiesByType("PlayerProgression", (json, cb) => saves = new JSONObject(json).GetField("data").GetField("entities"));
            play.Until(() => saves != null, "the cloud saves");
            // Assert.Single fails if the profile has no cloud save or more than one.
            Assert.Equal("Ace", Assert.Single(saves.list).GetField("data").GetField("Name").str);
        }
    }

    [Fact]
    public void FacebookSignInIsSavedAndTheNextStartSignsInWithItWithoutAsking()
    {
        using (Play play = new Play())
        {
            Facebook.Unity.FB.StandInUser("fb-1", "token");
            play.Until(Showing<LoginPopup>, "the login popup");
            play.Press("Facebook");
            play.Until(() => AtTitle(play), "the title screen");
            Assert.Equal(OnlineSystem.AuthenticationMethod.Facebook, PlayerProgression.AuthenticationMethod);

            // No button is pressed after the restart, and AtTitle needs no popup open, so the test
            // fails if the login popup appears instead of the saved Facebook sign-in.
            play.Restart();
            Facebook.Unity.FB.StandInUser("fb-1", "token");
            play.Until(() => AtTitle(play), "the title screen");
            Assert.True(BrainCloudWrapper.GetBC().IsAuthenticated());
            Assert.Equal(OnlineSystem.AuthenticationMethod.Facebook, OnlineSystem.Instance.CurrentAuthenticationMethod);
        }
    }

    [Fact]
    public void WithNoNetworkTheNoInternetErrorShowsAndThenTheTitle()
    {
        using (Play play = new Play())
        {
            // Set before any frames run, so the first server contact already fails.
            BrainCloudServerStandIn.Offline = true;
            play.Until(Showing<GenericErrorPopup>, "the error popup");
            Assert.Equal("NO INTERNET CONNECTION", Object.FindObjectOfType<GenericErrorPopup>().GetComponentInChildren<TextMeshProUGUI>().text);
            play.Press("OK");
            play.Until(() => AtTitle(play), "the title screen");
            // Confirming the error goes on to the title without offering the login popup.
            Assert.False(Showing<LoginPopup>());
        }
    }

    [Fact]
    public void CheckExpiredSignsInAgainAndRetriesOnceOnlyForALostSession()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            int retries = 0;
            int gaveUp = 0;
            // A no-network reason is not a lost session. CheckExpired returns false and does not
            // call the retry callback, which is why retries ends at exactly 1.
            Assert.False(OnlineSystem.Instance.CheckExpired(OnlineSystem.Reason_NoNetwork, () => retries++, () => gaveUp++));

            BrainCloudServerStandIn.ExpireSessions();
            // There is no success callback. The failure callback passes the real reason from the
            // expired session, and CheckExpired answers true, signs in again and then calls retry.
            BrainCloudWrapper.GetBC().PlayerStateService.ReadPlayerState(null,
                (status, reason, error, cb) => Assert.True(OnlineSystem.Instance.CheckExpired(reason, () => retries++, () => gaveUp++)));
            play.Until(() => retries == 1, "the retry");
            Assert.True(BrainCloudWrapper.GetBC().IsAuthenticated());

            BrainCloudServerStandIn.ExpireSessions();
            // The retry is promised, but going offline makes the new sign-in fail. The give-up
            // callback runs once, and retries stays at 1.
            Assert.True(OnlineSystem.Instance.CheckExpired(ReasonCodes.PLAYER_SESSION_EXPIRED, () => retries++, () => gaveUp++));
            BrainCloudServerStandIn.Offline = true;
            play.Until(() => gaveUp == 1, "giving up");
            Assert.Equal(1, retries);
        }
    }

    [Fact]
    public void EnterNamePopupSavesACleanNameAndKeepsTheNameForAProfaneOne()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            // The same popup is used twice. The second entry is rejected, so the first name must
            // survive it.
            foreach (string typed in new[] { "Ace Rider", "Darnell" })
            {
                // The popup is opened by message rather than by a button.
                MessageSystem.Send(Message.ShowPopup, new EnterNamePopupInitData());
                play.Until(Showing<EnterNamePopup>, "the name popup");
                Object.FindObjectOfType<TMP_InputField>().text = typed;
                play.Press("OK");
                play.Until(() => !Showing<Popup>(), "the name popup to close");
            }
            Assert.Equal("Ace Rider", PlayerProgression.Name);
            Assert.True(PlayerProgression.HasSetName);
            // The accepted name reached the server as well as the local save.
            Assert.Equal("Ace Rider", ServerName(play));
        }
    }

    [Fact]
    public void ProfileKeepsACleanNameAcrossARestartAndShowsGuestForAnEmptyOrProfaneOne()
    {
        using (Play play = new Play())
        {
            SignIn(play);
            // One clean entry, one profane and one empty. Only the clean one shows as typed; the
            // other two show GUEST.
            foreach (string typed in new[] { "Ace Rider", "Big Bum", "" })
            {
                play.Press("Profile");
                play.Frames(1);
                TMP_InputField field = play.Screen.GetComponentInChildren<TMP_InputField>();
                // The field is cleared first so that Type produces exactly the typed text.
                field.text = "";
                field.Type(typed);
                Assert.Equal(typed == "Ace Rider" ? typed : "GUEST", field.text);
                play.Press("Back");
                play.Until(() => AtTitle(play), "the title screen");
            }
            // Neither the profane nor the empty entry replaced the clean name on the server.
            Assert.Equal("Ace Rider", ServerName(play));

            // The name is kept on the device.
            play.Restart();
            // Waiting only for the login popup, before any sign-in, shows the name was loaded from
            // the device.
            play.Until(Showing<LoginPopup>, "the login popup");
            Assert.Equal("Ace Rider", PlayerProgression.Name);
        }
    }

    [Fact]
    public void ProfileShowsTheRankTheServersLeaderboardGives()
    {
        using (Play play = new Play())
        {
            // A separate client signs in anonymously and posts 5000000 to the "Player"
            // leaderboard. That score ranks above this player's, so the player's expected rank is
            // 2.
            BrainCloudClient other = new BrainCloudClient();
            other.AuthenticationService.GenerateAnonymousId();
            other.AuthenticationService.AuthenticateAnonymous(true, (json, cb) =>
                other.SocialLeaderboardService.PostScoreToLeaderboard("Player", 5000000, "{}"));
            SignIn(play);
            PlayerProgression.Level = 2;
            // Sends level 2 to the server; the three frames give the upload time before the
            // profile opens.
            OnlineSystem.Instance.UpdatePlayerData();
            play.Frames(3);

            play.State.RequestScreenChange("Profile");
            play.Frames(1);
            TextMeshProUGUI rank = Inspector.Get<TextMeshProUGUI>(play.Screen, "m_playerRank");
            // The rank arrives later from the server, so the test waits for the text rather than
            // reading it at once.
            play.Until(() => rank.text != "", "the rank");
            Assert.Equal("2", rank.text);
            Assert.Equal("2", Inspector.Get<TextMeshProUGUI>(play.Screen, "m_playerLevel").text);
        }
    }

    [Fact]
    public void AnalyticsEventsReachFirebase()
    {
        using (Play play = new Play())
        {
            // A three-star win unlocks the track's medium difficulty, whose popup logs the unlock.
            RewardTests.PlayMatch(play, 0f);
            // Checks the logged analytics events for one whose name carries the track and
            // difficulty 2.
            Assert.Contains(FirebaseAnalytics.StandInLoggedEvents, logged => logged.Name == "TrackDifficultyUnlock_neonpulse_2");
        }
    }
}
