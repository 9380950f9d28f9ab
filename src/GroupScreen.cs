/*
 * Fills the group screen from GroupManager's current group and keeps it current. Entering the
 * screen, or any group data update, redraws the details and members, asks for the leaderboard's
 * first page and reloads the challenges. Each list is cleared and rebuilt from its reply, and
 * every callback first checks that the screen still exists. Posting a challenge hosts a match and
 * stores its network ID as a group entity. Joining a challenge, or an opponent joining ours, sets
 * the live challenge mode and moves to Gameplay.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's group: its details, the group leaderboard's first page, the members (the leader may
/// remove them) and the group's live challenges, which members post, accept or cancel.
/// </summary>
public class GroupScreen : GroupOptionsBase
{
    [SerializeField] private TextMeshProUGUI m_groupName;
    [SerializeField] private TextMeshProUGUI m_groupArea;
    [SerializeField] private TextMeshProUGUI m_groupLevel;
    [SerializeField] private TextMeshProUGUI m_groupWins;
    [SerializeField] private TextMeshProUGUI m_memberCount;
    [SerializeField] private Transform m_memberList;
    /// <summary>A row with the member's name (a text) and a remove button.</summary>
    [SerializeField] private GameObject m_memberRowPrefab;
    [SerializeField] private Transform m_leaderboardList;
    [SerializeField] private LeaderboardEntry m_leaderboardEntryPrefab;
    [SerializeField] private int m_leaderboardRows = 10;
    [SerializeField] private Transform m_challengeList;
    [SerializeField] private ChallengeNotification m_challengePrefab;

    private GroupLeaderboard m_leaderboard = new GroupLeaderboard();
    /// <summary>
    /// Raised with each leaderboard request and passed along with it, so a reply can be matched to
    /// the newest request.
    /// </summary>
    private int m_leaderboardVersion;

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();
        OnGroupDataUpdated(null);
    }

    /// <summary>Shows the group, its leaderboard and its challenges as they now stand.</summary>
    public override void OnGroupDataUpdated(object obj)
    {
        ShowGroup();
        // With the default of 10 rows, this asks for entries 0 to 9.
        m_leaderboard.GetGroupLeaderboardPage(0, m_leaderboardRows - 1, OnLeaderboardPage, OnServerFailure, ++m_leaderboardVersion);
        RefreshChallenges();
    }

    public void OnChallengePressed()
    {
        PlayForwardSound();
        MessageSystem.Send(Message.ShowPopup, new ChallengePopupInitData(PostChallenge, () => { }));
    }

    private void ShowGroup()
    {
        Group group = GroupManager.Instance.CurrentGroup;
        m_groupName.text = group.Name;
        m_groupArea.text = group.Area;
        m_groupLevel.text = group.Level.ToString();
        m_groupWins.text = group.NumWins.ToString();
        // Shows the members against the configured maximum, for example 3/20.
        m_memberCount.text = string.Format("{0}/{1}", group.NumMembers, GameConfig.Instance.MaxGroupMembers);
        Clear(m_memberList);
        foreach (Group.Member member in group.Members)
        {
            GameObject row = Instantiate(m_memberRowPrefab, m_memberList, false);
            row.GetComponentInChildren<TextMeshProUGUI>().text = member.Name;
            Button remove = row.GetComponentInChildren<Button>();
            // Only the leader sees remove buttons, and never on their own row.
            remove.gameObject.SetActive(group.MyRole == Group.GroupRole.Leader && member.ID != PlayerProgression.ProfileID);
            // Each listener captures its own member, because a foreach variable is fresh on each
            // pass.
            remove.onClick.AddListener(() => OnRemoveMemberPressed(member));
        }
    }

    private void OnRemoveMemberPressed(Group.Member member)
    {
        MessageSystem.Send(Message.ShowPopup, new ConfirmMemberActionPopupInitData(member, RemoveMember, () => { },
            "REMOVE MEMBER", string.Format("Remove {0} from the group?", member.Name)));
    }

    private void RemoveMember(Group.Member member)
    {
        GroupManager.Instance.RemoveMember(GroupManager.Instance.CurrentGroup.GroupID, member.ID, group =>
        {
            // The reply can come after the screen was destroyed, and Unity's null check on this
            // catches that.
            if (this != null)
            {
                ShowGroup();
            }
        }, OnServerFailure);
    }

    /// <summary>Only the latest page requested is shown.</summary>
    private void OnLeaderboardPage(JSONObject json, int version)
    {
        if (this == null || version != m_leaderboardVersion)
        {
            return;
        }
        Clear(m_leaderboardList);
        List<JSONObject> items = json.GetField("data").GetField("results").GetField("items").list;
        for (int i = 0; i < items.Count; i++)
        {
            JSONObject data = items[i].GetField("data");
            LeaderboardEntry entry = Instantiate(m_leaderboardEntryPrefab, m_leaderboardList, false);
            entry.GroupEntry = true;
            // Ranks follow the order of the items in the reply, starting at 1.
            entry.Rank = i + 1;
            entry.Name = data.GetField("name").str;
            entry.Level = JsonIdleHelper.IntFromObject(data.GetField("level"), 1);
            entry.NumDiscs = JsonIdleHelper.IntFromObject(data.GetField("numWins"), 0);
            // Marks the row that belongs to the player's own group.
            entry.IsPlayerEntry = data.GetField("groupId").str == GroupManager.Instance.CurrentGroup.GroupID;
        }
    }

    private void RefreshChallenges()
    {
        GroupManager.Instance.GetChallenges(GroupManager.Instance.CurrentGroup.GroupID, OnChallengesRead, OnServerFailure);
    }

    private void OnChallengesRead(List<JSONObject> challenges)
    {
        if (this == null)
        {
            return;
        }
        Clear(m_challengeList);
        foreach (JSONObject challenge in challenges)
        {
            JSONObject data = challenge.GetField("data");
            ChallengeNotification row = Instantiate(m_challengePrefab, m_challengeList, false);
            row.EntityID = challenge.GetField("entityId").str;
            row.Message = data.GetField("message").str;
            row.NetworkID = ulong.Parse(data.GetField("networkId").str);
            // Lets the row tell the player's own challenge from those of other members.
            row.SetOwnedByLocalPlayer(challenge.GetField("ownerId").str == PlayerProgression.ProfileID);
            row.OnSelected = OnChallengeAccepted;
            row.OnCancelled = OnChallengeCancelled;
        }
    }

    /// <summary>Hosts the challenge's match on a random track of the player's, then stores the challenge for the group to see.</summary>
    private void PostChallenge(string message)
    {
        // The track is chosen before the match is created.
        Utils.GenerateRandomTrack();
        Matchmaking.Instance.CreateChallengeMatch((networkID, matchName) =>
        {
            // The match's network ID is stored with the challenge so other members can join it.
            GroupManager.Instance.PostChallenge(GroupManager.Instance.CurrentGroup.GroupID, (ulong)networkID, message, entityID =>
            {
                OnlineSystem.Instance.CurrentChallengeMatch = new ChallengeMatch();
                OnlineSystem.Instance.CurrentChallengeMatch.EntityID = entityID;
                OnlineSystem.Instance.CurrentChallengeMatch.CurrentState = ChallengeMatch.State.posted;
                RefreshChallenges();
            }, error =>
            {
                // If storing the challenge fails, the hosted match is closed so no match is left
                // without a listing.
                Matchmaking.Instance.Cleanup();
                OnServerFailure(error);
            });
        }, OnServerFailure, OnChallengeOpponentJoined);
    }

    /// <summary>Another member joined the posted match: the challenge leaves the list and the match starts.</summary>
    private void OnChallengeOpponentJoined()
    {
        ChallengeMatch challenge = OnlineSystem.Instance.CurrentChallengeMatch;
        // Acts only while the local challenge is posted. Marking it accepted first makes any later
        // call return here.
        if (challenge == null || challenge.CurrentState != ChallengeMatch.State.posted)
        {
            return;
        }
        challenge.CurrentState = ChallengeMatch.State.accepted;
        // The listing is removed so no one else takes it; only a failure is reported.
        GroupManager.Instance.CancelChallenge(challenge.EntityID, () => { }, OnServerFailure);
        StartChallenge();
    }

    private void OnChallengeAccepted(ChallengeNotification notification)
    {
        Matchmaking.Instance.JoinChallengeMatch(notification.NetworkID, StartChallenge, error =>
        {
            OnServerFailure(error);
            // The row is reset so the player can try again.
            notification.Reset();
        });
    }

    private void OnChallengeCancelled(ChallengeNotification notification)
    {
        GroupManager.Instance.CancelChallenge(notification.EntityID, () =>
        {
            // After a cancel succeeds, the match hosted for it is cleaned up and the list is
            // reloaded.
            Matchmaking.Instance.Cleanup();
            RefreshChallenges();
        }, error =>
        {
            OnServerFailure(error);
            notification.Reset();
        });
    }

    private void StartChallenge()
    {
        GameData.Instance.CurrentMode = GameData.GameMode.LiveChallenge;
        StateControl.RequestStateChange("Gameplay");
    }

    private void OnServerFailure(string error)
    {
        Logger.LogWarning("Group screen request failed: " + error);
    }

    private static void Clear(Transform list)
    {
        foreach (Transform child in list)
        {
            // Destroy takes effect at the end of the frame, so removing children does not disturb
            // this loop.
            Destroy(child.gameObject);
        }
    }
}
