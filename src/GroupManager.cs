using System;
using System.Collections.Generic;
using BrainCloud;
using BrainCloud.Common;
using UnityEngine;

/// <summary>
/// The player's group on the server (brainCloud groups): finds, creates, joins, reads and leaves it,
/// removes members, and keeps the group's live challenges as global entities. A change that the other
/// members must see is sent to them as a GroupDataDirty event; once the player is signed in, the events
/// are polled, and one re-reads the current group and sends Message.GroupDataUpdated.
/// </summary>
public class GroupManager : MonoBehaviour
{
    private const string k_groupType = "Group";
    private const string k_openGroup = "OPEN";
    private const string k_ownerRole = "OWNER";
    private const string k_challengeEntityType = "GroupChallenge";
    private const int k_maxChallenges = 20;
    private const int k_listedGroups = 20;

    public static GroupManager Instance { get; private set; }

    /// <summary>The player's group as last read, or null.</summary>
    public Group CurrentGroup;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        BrainCloudEvents.Instance.RegisterEventHandler(BrainCloudEvents.Event.GroupDataDirty, OnGroupDataDirty);
    }

    private void Update()
    {
        if (!BrainCloudEvents.Instance.Polling && BrainCloudWrapper.GetBC().IsAuthenticated())
        {
            BrainCloudEvents.Instance.Polling = true;
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void OnGroupDataDirty(JSONObject data)
    {
        if (CurrentGroup != null)
        {
            ReadGroupData(CurrentGroup.GroupID, group => MessageSystem.Send(Message.GroupDataUpdated, group),
                error => Logger.LogWarning("Failed to read the changed group: " + error));
        }
    }

    /// <summary>Answers the player's group without its members, or null when the player has none.</summary>
    public void GetCurrentPlayerGroup(Action<Group> onSuccess, Action<string> onFailure)
    {
        BrainCloudWrapper.GetBC().GroupService.GetMyGroups((jsonResponse, cbObject) =>
        {
            JSONObject groups = JsonIdleHelper.GetDataFromJSONResponse(jsonResponse).GetField("groups");
            onSuccess(groups.Count > 0 ? ParseGroup(groups[0]) : null);
        }, Failure(() => GetCurrentPlayerGroup(onSuccess, onFailure), onFailure));
    }

    /// <summary>Answers the first open groups, without their members, for the player to pick one to join.</summary>
    public void ListOpenGroups(Action<List<Group>> onSuccess, Action<string> onFailure)
    {
        JSONObject pagination = new JSONObject();
        pagination.AddField("rowsPerPage", k_listedGroups);
        pagination.AddField("pageNumber", 1);
        JSONObject criteria = new JSONObject();
        criteria.AddField("groupType", k_groupType);
        criteria.AddField("isOpenGroup", true);
        JSONObject context = new JSONObject();
        context.AddField("pagination", pagination);
        context.AddField("searchCriteria", criteria);
        BrainCloudWrapper.GetBC().GroupService.ListGroupsPage(context.ToString(), (jsonResponse, cbObject) =>
        {
            onSuccess(JsonIdleHelper.GetDataFromJSONResponse(jsonResponse).GetField("results").GetField("items").list.ConvertAll(ParseGroup));
        }, Failure(() => ListOpenGroups(onSuccess, onFailure), onFailure));
    }

    /// <summary>Makes the player the leader of a new group, open when privacy is "OPEN", and gives it its leaderboard entry.</summary>
    public void CreateNewGroup(string area, string name, string privacy, Action<Group> onSuccess, Action<string> onFailure)
    {
        Group group = new Group();
        group.Area = area;
        group.Privacy = privacy;
        BrainCloudWrapper.GetBC().GroupService.CreateGroup(name, k_groupType, privacy == k_openGroup, null, group.SerialiseCustomData().ToString(), null, null,
            (jsonResponse, cbObject) =>
            {
                Group created = ParseGroup(JsonIdleHelper.GetDataFromJSONResponse(jsonResponse));
                new GroupLeaderboard().CreateLeaderboardEntry(created.GroupID, created.Name, () => onSuccess(created), onFailure);
            },
            Failure(() => CreateNewGroup(area, name, privacy, onSuccess, onFailure), onFailure));
    }

    public void JoinGroup(string groupID, Action onSuccess, Action<string> onFailure)
    {
        BrainCloudWrapper.GetBC().GroupService.JoinGroup(groupID, (jsonResponse, cbObject) =>
        {
            TellOtherMembers(ParseGroup(JsonIdleHelper.GetDataFromJSONResponse(jsonResponse)));
            onSuccess();
        },
            Failure(() => JoinGroup(groupID, onSuccess, onFailure), onFailure));
    }

    /// <summary>
    /// Reads a group with its members. setAsCurrent makes it the player's CurrentGroup; a read of the
    /// current group refreshes CurrentGroup either way.
    /// </summary>
    public void ReadGroupData(string groupID, Action<Group> onSuccess, Action<string> onFailure, bool setAsCurrent = false)
    {
        BrainCloudWrapper.GetBC().GroupService.ReadGroup(groupID, (jsonResponse, cbObject) => onSuccess(Keep(jsonResponse, setAsCurrent)),
            Failure(() => ReadGroupData(groupID, onSuccess, onFailure, setAsCurrent), onFailure));
    }

    public void LeaveGroup(string groupID, Action onSuccess, Action<string> onFailure)
    {
        BrainCloudWrapper.GetBC().GroupService.LeaveGroup(groupID, (jsonResponse, cbObject) =>
        {
            TellOtherMembers(CurrentGroup);
            CurrentGroup = null;
            onSuccess();
        }, Failure(() => LeaveGroup(groupID, onSuccess, onFailure), onFailure));
    }

    /// <summary>Only the leader may; answers the group without the member.</summary>
    public void RemoveMember(string groupID, string memberID, Action<Group> onSuccess, Action<string> onFailure)
    {
        BrainCloudWrapper.GetBC().GroupService.RemoveGroupMember(groupID, memberID, (jsonResponse, cbObject) =>
        {
            Group group = Keep(jsonResponse, false);
            TellOtherMembers(group);
            onSuccess(group);
        },
            Failure(() => RemoveMember(groupID, memberID, onSuccess, onFailure), onFailure));
    }

    /// <summary>Stores a live challenge for the group: the match to join and the poster's message. Answers its entity ID.</summary>
    public void PostChallenge(string groupID, ulong networkID, string message, Action<string> onSuccess, Action<string> onFailure)
    {
        JSONObject data = new JSONObject();
        data.AddField("groupId", groupID);
        data.AddField("networkId", networkID.ToString());
        data.AddField("message", message);
        BrainCloudWrapper.GetBC().GlobalEntityService.CreateEntity(k_challengeEntityType, -1, new ACL(ACL.Access.ReadWrite).ToJsonString(), data.ToString(),
            (jsonResponse, cbObject) =>
            {
                TellOtherMembers(CurrentGroup);
                onSuccess(JsonIdleHelper.GetDataFromJSONResponse(jsonResponse).GetField("entityId").str);
            },
            Failure(() => PostChallenge(groupID, networkID, message, onSuccess, onFailure), onFailure));
    }

    /// <summary>Answers the group's live challenges: entities with "entityId", "ownerId" and "data".</summary>
    public void GetChallenges(string groupID, Action<List<JSONObject>> onSuccess, Action<string> onFailure)
    {
        JSONObject where = new JSONObject();
        where.AddField("entityType", k_challengeEntityType);
        where.AddField("data.groupId", groupID);
        BrainCloudWrapper.GetBC().GlobalEntityService.GetList(where.ToString(), string.Empty, k_maxChallenges,
            (jsonResponse, cbObject) => onSuccess(JsonIdleHelper.GetDataFromJSONResponse(jsonResponse).GetField("entityList").list),
            Failure(() => GetChallenges(groupID, onSuccess, onFailure), onFailure));
    }

    public void CancelChallenge(string entityID, Action onSuccess, Action<string> onFailure)
    {
        BrainCloudWrapper.GetBC().GlobalEntityService.DeleteEntity(entityID, -1, (jsonResponse, cbObject) =>
        {
            TellOtherMembers(CurrentGroup);
            onSuccess();
        },
            Failure(() => CancelChallenge(entityID, onSuccess, onFailure), onFailure));
    }

    private static void TellOtherMembers(Group group)
    {
        if (group == null)
        {
            return;
        }
        JSONObject payload = new JSONObject();
        payload.AddField("groupId", group.GroupID);
        foreach (Group.Member member in group.Members)
        {
            if (member.ID != PlayerProgression.ProfileID)
            {
                BrainCloudEvents.Send(BrainCloudEvents.Event.GroupDataDirty, member.ID, payload);
            }
        }
    }

    private Group Keep(string jsonResponse, bool setAsCurrent)
    {
        Group group = ParseGroup(JsonIdleHelper.GetDataFromJSONResponse(jsonResponse));
        if (setAsCurrent || (CurrentGroup != null && CurrentGroup.GroupID == group.GroupID))
        {
            CurrentGroup = group;
        }
        return group;
    }

    /// <summary>The server's owner is the group's leader; everyone else is a member.</summary>
    private static Group ParseGroup(JSONObject json)
    {
        Group group = new Group();
        group.DeserialiseGroupData(json);
        JSONObject members = json.GetField("members");
        if (members != null)
        {
            group.Members = new List<Group.Member>();
            for (int i = 0; i < members.Count; i++)
            {
                Group.Member member = new Group.Member();
                member.ID = members.keys[i];
                member.Name = members[i].GetField("playerName").str;
                member.Role = members[i].GetField("role").str == k_ownerRole ? Group.GroupRole.Leader : Group.GroupRole.Member;
                if (member.ID == PlayerProgression.ProfileID)
                {
                    group.MyRole = member.Role;
                }
                group.Members.Add(member);
            }
        }
        return group;
    }

    private static FailureCallback Failure(Action retry, Action<string> onFailure)
    {
        return (status, reasonCode, jsonError, cbObject) =>
        {
            if (!OnlineSystem.Instance.CheckExpired(reasonCode, retry, () => onFailure(jsonError)))
            {
                onFailure(jsonError);
            }
        };
    }
}
