/*
 * Keeps one brainCloud global entity of type "GroupLeaderboardEntry" per group, and reads ranked
 * pages of those entities. Creating posts a new entity. Updating first looks up the group's entity
 * with GetList, stores its ID and version in the two fields through ParseEntityResponse, then
 * sends UpdateEntity with that version. An update therefore relies on the lookup that ran just
 * before it, because the fields are shared by every call on the instance. Each failure handler
 * passes OnlineSystem.CheckExpired a retry action and a failure action, and reports the raw JSON
 * error itself when CheckExpired returns false.
 */
using System;
using BrainCloud;
using BrainCloud.Common;

public class GroupLeaderboard
{
    #region Private and protected variables

    /// <summary>
    /// Version of the looked-up entity, sent with UpdateEntity. It is reset to 1 before every
    /// parse, and a stale value leads to the Reason_VersionMismatch branch in
    /// UpdateGroupLeaderboardEntryInternal.
    /// </summary>
    private int m_currentVersion = 1;

    /// <summary>
    /// ID of the looked-up entity. It is empty when the lookup found no entry, and "INVALID" when
    /// the entry had no entityId field.
    /// </summary>
    private string m_entityID = "";

    #endregion Private and protected variables


   

    /// <summary>
    /// Posts a new entry for the group. A normal entry starts at level 1 with zero wins, while test
    /// entries get wins and level derived from testIndex.
    /// </summary>
    public void CreateLeaderboardEntry(string groupID, string groupName, Action onSuccess, Action<string> onError, bool testData = false, int testIndex = 0)
    {
        // These locals are captured by the callbacks, so a retry calls this method again with
        // exactly the same arguments.
        var groupIDCap = groupID;
        var groupNameCap = groupName;
        var successCallback = onSuccess;
        var failureCallback = onError;
        var acl = new ACL(ACL.Access.ReadWrite);
        var jsonData = new JSONObject();
        jsonData.AddField("groupId", groupID);
        jsonData.AddField("name", groupName);

        var level = 1;
        var numWins = 0;
        if (testData)
        {
            // Example: testIndex 15 gives 150 wins.
            numWins = testIndex * 10; // 10 wins per entry..
            // Integer division: 150 wins gives 150/100+1 = 2, and 0 to 99 wins give level 1.
            level = (numWins/100) +1; // level equal to 100 wins
        }
        jsonData.AddField("numWins", numWins);
        jsonData.AddField("level", level);

        BrainCloudWrapper.GetBC().GlobalEntityService.CreateEntity("GroupLeaderboardEntry",  -1, acl.ToJsonString(), jsonData.ToString(), 
            delegate (string jsonResponse, object cbObject)
            {
                successCallback();
            },
            delegate (int status, int reasonCode, string jsonError, object cbObject)
            {
                // When CheckExpired returns true, the outcome is left to the two actions passed to
                // it (retry, or log and fail), so the branch is empty. When it returns false, the
                // failure is reported below.
                if (OnlineSystem.Instance.CheckExpired(reasonCode, 
                    () => { CreateLeaderboardEntry(groupIDCap, groupNameCap, successCallback, failureCallback, testData, testIndex); },
                    () => { Logger.LogWarning("Failed to create group leaderboard entry"); failureCallback(jsonError); }))
                {
                }
                else
                {
                    Logger.LogWarning("Failed to create group leaderboard entry");
                    failureCallback(jsonError);
                }
            },
            null);
    }

    /// <summary>
    /// Public entry point for updates. It finds the group's entity first, because UpdateEntity
    /// needs its ID and current version.
    /// </summary>
    public void UpdateGroupLeaderboardEntry(string groupID, string groupName, Action onSuccess, Action<string> onError)
    {
        var groupIDCap = groupID;
        var groupNameCap = groupName;
        var successCallback = onSuccess;
        var failureCallback = onError;

        var groupCriteria = new JSONObject();
        var groupSortCriteria = new JSONObject();
        groupCriteria.AddField("entityType", "GroupLeaderboardEntry");
        // Matches the groupId field that CreateLeaderboardEntry writes into the entity data.
        groupCriteria.AddField("data.groupId", groupID);
        groupSortCriteria.AddField("name", -1); // Descending order
        // A maximum count of 1 requests at most one matching entity.
        BrainCloudWrapper.GetBC().GlobalEntityService.GetList(groupCriteria.ToString(), string.Empty, 1, delegate (string jsonResponse, object cbObject) 
        {
            // The parse must run before the internal update, which reads m_entityID and
            // m_currentVersion.
            ParseEntityResponse(jsonResponse);
            UpdateGroupLeaderboardEntryInternal(groupIDCap, groupNameCap, successCallback, failureCallback);       
        },
        delegate(int status, int reasonCode, string jsonError, object cbObject)
        {
            if (OnlineSystem.Instance.CheckExpired(reasonCode,
                    () => { UpdateGroupLeaderboardEntry(groupIDCap, groupNameCap, successCallback, failureCallback); },
                    () => { failureCallback(jsonError); }))
            {
            }
            else
            {
                failureCallback(jsonError);
            }
        },
        null );
    }
   
    /// <summary>
    /// Writes the group's ID and name from the arguments, but takes level and wins from
    /// GroupManager's current group rather than from any argument.
    /// </summary>
    private void UpdateGroupLeaderboardEntryInternal(string groupID, string groupName, Action onSuccess, Action<string> onError)
    {
        var groupIDCap = groupID;
        var groupNameCap = groupName;
        var successCallback = onSuccess;
        var failureCallback = onError;
        // Reads the ID and version left by the most recent ParseEntityResponse.
        var entityID = m_entityID;
        var version = m_currentVersion;

        var jsonData = new JSONObject();
        jsonData.AddField("groupId", groupID);
        jsonData.AddField("name", groupName);
        jsonData.AddField("level", GroupManager.Instance.CurrentGroup.Level);
        jsonData.AddField("numWins", GroupManager.Instance.CurrentGroup.NumWins);

        BrainCloudWrapper.GetBC().GlobalEntityService.UpdateEntity(entityID, version, jsonData.ToString(), 
            delegate(string jsonResponse, object cbObject) 
            {
                successCallback();
            },
            delegate(int status, int reasonCode, string jsonError, object cbObject)
            {
                // The stored version no longer matches the server's copy. The group data is
                // re-read, and then the public method runs again, so the lookup fetches a fresh ID
                // and version before the next UpdateEntity.
                if (reasonCode == OnlineSystem.Reason_VersionMismatch)
                {
                    Logger.Log("Version mismatch, fetching latest group entity data before retrying");

                    // Get the latest group data before retrying..
                    GroupManager.Instance.ReadGroupData(GroupManager.Instance.CurrentGroup.GroupID, (Group grp) =>
                    {
                        Logger.Log("Latest group data fetched, retrying leaderboard update");
                        UpdateGroupLeaderboardEntry(groupIDCap, groupNameCap, successCallback, failureCallback);
                    }, (string error) => { failureCallback(error); }, false);
                }
                else if (OnlineSystem.Instance.CheckExpired(reasonCode,
                    () => { UpdateGroupLeaderboardEntryInternal(groupIDCap, groupNameCap, successCallback, failureCallback); },
                    () => { failureCallback(jsonError); }))
                {
                }
                else
                {
                    failureCallback(jsonError);
                }
            },
            null);

    }

    /// <summary>
    /// Fills m_entityID and m_currentVersion from a GetList response. A missing data block, a zero
    /// count or a missing list leaves them at "" and 1.
    /// </summary>
    private void ParseEntityResponse(string jsonResponse)
    {
        // A lookup that finds no entry leaves no ID, so no earlier team's entry is updated.
        m_entityID = "";
        m_currentVersion = 1;
        var json = JsonIdleHelper.GetDataFromJSONResponse(jsonResponse);
        if ( json != null )
        {
            var jsonEntityCount = json.GetField("entityListCount");
            // A missing count reads as 0, which is treated as no entry.
            var entityCount = JsonIdleHelper.IntFromObject(jsonEntityCount, 0);
            if (entityCount > 0)
            {
                var jsonEntityList = json.GetField("entityList");
                if (jsonEntityList != null)
                {
                    // Only the first entity is read, and the lookup asked for at most one.
                    var entityData = jsonEntityList.list[0]; // Single entity in the list..
                    if (entityData != null)
                    {
                        // Read in version..
                        var jsonVersion = entityData.GetField("version");
                        // A missing version falls back to 1.
                        m_currentVersion = JsonIdleHelper.IntFromObject(jsonVersion, 1);

                        // Read in the entity ID..
                        var jsonEntityID = entityData.GetField("entityId");
                        if (jsonEntityID != null)
                        {
                            m_entityID = jsonEntityID.str;
                        }
                        else
                        {
                            Logger.LogWarning("Failed to find entity ID!");
                            // A sentinel value, so that an entry with no ID stays distinguishable
                            // from no entry at all.
                            m_entityID = "INVALID";
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Requests one page of group entries, using the index range to work out the page size and page
    /// number. The version number travels as the callback object and is handed back with the
    /// result.
    /// </summary>
    public void GetGroupLeaderboardPage(int startIndex, int endIndex, Action<JSONObject, int> onSuccess, Action<string> onError, int version)
    {
        var start = startIndex;
        var end = endIndex;
        var successCallback = onSuccess;
        var failureCallback = onError;
        var jsonPagination = new JSONObject();
        var jsonPaginationData = new JSONObject();
        var jsonSearchCriteria = new JSONObject();
        var jsonSortCriteria = new JSONObject();
        // Inclusive range: indices 20 to 29 give 10 rows per page.
        int entriesPerPage = endIndex - startIndex + 1;
        // Pages are numbered from 1. Start 20 with 10 rows gives page 3, and start 25 to 34 also
        // gives page 3, which holds rows 20 to 29.
        int pageNumber = startIndex / entriesPerPage + 1;
        jsonPaginationData.AddField("rowsPerPage", entriesPerPage);
        jsonPaginationData.AddField("pageNumber", pageNumber);
        jsonSearchCriteria.AddField("entityType", "GroupLeaderboardEntry");
        // Ranks by level, then by wins, both in descending order.
        jsonSortCriteria.AddField("data.level", -1);
        jsonSortCriteria.AddField("data.numWins", -1);

        jsonPagination.AddField("pagination", jsonPaginationData);
        jsonPagination.AddField("searchCriteria", jsonSearchCriteria);
        jsonPagination.AddField("sortCriteria", jsonSortCriteria);

        // version is passed as the callback object, so the caller receives the same number
        // alongside the page in the success callback.
        BrainCloudWrapper.GetBC().GlobalEntityService.GetPage(jsonPagination.ToString(),  
            delegate(string jsonResponse, object cbObject) 
            {
                var json = new JSONObject(jsonResponse);
                successCallback(json, (int)cbObject);
            },
            delegate (int status, int reasonCode, string jsonError, object cbObject)
            {
                if (OnlineSystem.Instance.CheckExpired(reasonCode, 
                    () => { GetGroupLeaderboardPage(start, end, successCallback, failureCallback, (int)cbObject); },
                    () => { failureCallback(jsonError); }))
                {

                }
                else
                {
                    failureCallback(jsonError);
                }
            }, version);
    }
}
