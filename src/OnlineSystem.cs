using System;
using System.Collections.Generic;
using BrainCloud;
using BrainCloud.Common;
using UnityEngine;

/// <summary>
/// The game's online side: the role this device plays in a network match (set by Matchmaking), the
/// live challenge being played, and the player's sign-in to the game's server (brainCloud), where the
/// progression is kept as a cloud save.
/// </summary>
public class OnlineSystem : MonoBehaviour
{
    public enum AuthenticationMethod
    {
        GameCenter,
        Amazon,
        Facebook,
        Anonymous
    }

    public static readonly int Reason_NoNetwork = ReasonCodes.CLIENT_NETWORK_ERROR_TIMEOUT;
    public static readonly int Reason_VersionMismatch = ReasonCodes.ENTITY_VERSION_MISMATCH;

    // A sign-in that the platform refused never reached the server, so it has no server reason.
    private const int k_reasonSignInRefused = 0;
    private const string k_anonymousIdKey = "AnonymousID";
    private const string k_saveEntityType = "PlayerProgression";
    private const string k_leaderboardId = "Player";
    // The leaderboard ranks by level, then by wins within a level.
    private const long k_scorePerLevel = 1000000;

    public static OnlineSystem Instance { get; private set; }

    public static bool IsServer { get; set; }

    public static bool IsClient { get; set; }

    public static bool IsNetworkGame
    {
        get { return IsServer || IsClient; }
    }

    public ChallengeMatch CurrentChallengeMatch;

    [SerializeField] private FacebookHelper m_facebookHelper;

    private AuthenticationMethod m_currentAuthenticationMethod = AuthenticationMethod.Anonymous;

    // The cloud save's entity, known once it has been downloaded or first uploaded.
    private string m_saveEntityId;

    public AuthenticationMethod CurrentAuthenticationMethod
    {
        get { return m_currentAuthenticationMethod; }
    }

    private void Awake()
    {
        Instance = this;
        MessageSystem.Receive(Message.SaveDataChanged, OnSaveDataChanged);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.SaveDataChanged, OnSaveDataChanged);
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void OnSaveDataChanged(object data)
    {
        if (!string.IsNullOrEmpty(m_saveEntityId))
        {
            UploadPlayerData();
        }
    }

    /// <summary>Signs in with the method's platform, then with brainCloud as that identity.</summary>
    public void LogIn(Action<JSONObject> onSuccess, Action<int, string> onFailure, AuthenticationMethod method)
    {
        m_currentAuthenticationMethod = method;
        BrainCloudAuthentication authentication = BrainCloudWrapper.GetBC().AuthenticationService;
        SuccessCallback success = (jsonResponse, cbObject) =>
        {
            JSONObject response = new JSONObject(jsonResponse);
            string profileId = response.GetField("data").GetField("profileId").str;
            bool otherProfile = !string.IsNullOrEmpty(m_saveEntityId) && profileId != PlayerProgression.ProfileID;
            PlayerProgression.ProfileID = profileId;
            PlayerProgression.AuthenticationMethod = method;
            PlayerProgression.Save();
            Logger.Log(LogChannel.Accounts, string.Format("Signed in to brainCloud with {0} as {1}", method, PlayerProgression.ProfileID));
            if (otherProfile)
            {
                // The cloud save follows the profile: the new profile's own is read, or made from this progression.
                DownloadPlayerData(() => onSuccess(response), error => onSuccess(response));
                return;
            }
            onSuccess(response);
        };
        FailureCallback failure = (status, reasonCode, jsonError, cbObject) =>
        {
            onFailure(reasonCode, jsonError);
        };

        switch (method)
        {
            case AuthenticationMethod.Facebook:
                m_facebookHelper.FBLogin(
                    (provider, token, userId, unused) => authentication.AuthenticateFacebook(userId, token, true, success, failure),
                    error => onFailure(k_reasonSignInRefused, error));
                break;
            case AuthenticationMethod.GameCenter:
                Social.localUser.Authenticate(signedIn =>
                {
                    if (signedIn)
                    {
                        authentication.AuthenticateGameCenter(Social.localUser.id, true, success, failure);
                    }
                    else
                    {
                        onFailure(k_reasonSignInRefused, "Game Center sign-in failed");
                    }
                });
                break;
            case AuthenticationMethod.Anonymous:
                // The id is kept on the device, so the same anonymous player signs in each time.
                string anonymousId = PlayerPrefs.GetString(k_anonymousIdKey, "");
                if (string.IsNullOrEmpty(anonymousId))
                {
                    anonymousId = authentication.GenerateAnonymousId();
                    PlayerPrefs.SetString(k_anonymousIdKey, anonymousId);
                    PlayerPrefs.Save();
                }
                authentication.Initialize(PlayerProgression.ProfileID, anonymousId);
                authentication.AuthenticateAnonymous(true, success, failure);
                break;
            default:
                onFailure(k_reasonSignInRefused, method + " sign-in is not available");
                break;
        }
    }

    /// <summary>Any answer from the server, even a refusal for want of a session, shows it can be reached.</summary>
    public void OnlineStatusCheck(Action valid, Action failed)
    {
        BrainCloudWrapper.GetBC().PlayerStateService.ReadPlayerState(
            (jsonResponse, cbObject) => valid(),
            (status, reasonCode, jsonError, cbObject) =>
            {
                if (reasonCode == Reason_NoNetwork)
                {
                    failed();
                }
                else
                {
                    valid();
                }
            });
    }

    /// <summary>Pushes the player's name, and level and wins to the "Player" leaderboard.</summary>
    public void UpdatePlayerData()
    {
        BrainCloudClient bc = BrainCloudWrapper.GetBC();
        FailureCallback failure = (status, reasonCode, jsonError, cbObject) =>
        {
            Action giveUp = () => Logger.LogWarning(LogChannel.Accounts, "Failed to update player data: " + jsonError);
            if (!CheckExpired(reasonCode, UpdatePlayerData, giveUp))
            {
                giveUp();
            }
        };
        JSONObject data = new JSONObject(JSONObject.Type.OBJECT);
        data.AddField("level", PlayerProgression.Level);
        data.AddField("wins", PlayerProgression.NumberOfWins);
        long score = PlayerProgression.Level * k_scorePerLevel + PlayerProgression.NumberOfWins;
        bc.PlayerStateService.UpdatePlayerName(PlayerProgression.Name,
            (jsonResponse, cbObject) => bc.SocialLeaderboardService.PostScoreToLeaderboard(k_leaderboardId, score, data.ToString(), null, failure),
            failure);
    }

    /// <summary>Replaces the progression with the cloud save, or makes the cloud save from it if there is none.</summary>
    public void DownloadPlayerData(Action onSuccess, Action<string> onFailure)
    {
        m_saveEntityId = null;
        BrainCloudWrapper.GetBC().EntityService.GetEntitiesByType(k_saveEntityType,
            (jsonResponse, cbObject) =>
            {
                List<JSONObject> entities = JsonIdleHelper.GetEntityListFromJSONResponse(jsonResponse, "entities");
                if (entities == null)
                {
                    UploadPlayerData(onSuccess, onFailure);
                    return;
                }
                m_saveEntityId = entities[0].GetField("entityId").str;
                PlayerProgression.Deserialise(entities[0].GetField("data"));
                PlayerProgression.Save();
                onSuccess();
            },
            (status, reasonCode, jsonError, cbObject) =>
            {
                if (!CheckExpired(reasonCode, () => DownloadPlayerData(onSuccess, onFailure), () => onFailure(jsonError)))
                {
                    onFailure(jsonError);
                }
            });
    }

    public void UploadPlayerData(Action onSuccess = null, Action<string> onFailure = null)
    {
        SuccessCallback success = (jsonResponse, cbObject) =>
        {
            m_saveEntityId = JsonIdleHelper.GetDataFromJSONResponse(jsonResponse).GetField("entityId").str;
            if (onSuccess != null)
            {
                onSuccess();
            }
        };
        FailureCallback failure = (status, reasonCode, jsonError, cbObject) =>
        {
            Action giveUp = () =>
            {
                Logger.LogWarning(LogChannel.Accounts, "Failed to upload player data: " + jsonError);
                if (onFailure != null)
                {
                    onFailure(jsonError);
                }
            };
            if (!CheckExpired(reasonCode, () => UploadPlayerData(onSuccess, onFailure), giveUp))
            {
                giveUp();
            }
        };
        string progression = PlayerProgression.Serialise().ToString();
        if (string.IsNullOrEmpty(m_saveEntityId))
        {
            BrainCloudWrapper.GetBC().EntityService.CreateEntity(k_saveEntityType, progression, new ACL(ACL.Access.None).ToJsonString(), success, failure);
        }
        else
        {
            BrainCloudWrapper.GetBC().EntityService.UpdateEntity(m_saveEntityId, k_saveEntityType, progression, null, -1, success, failure);
        }
    }

    /// <summary>
    /// On an expired or missing session, signs in again with the method that last succeeded, then runs retry (or
    /// giveUp if that fails), and returns true; for any other failure returns false.
    /// </summary>
    public bool CheckExpired(int reasonCode, Action retry, Action giveUp)
    {
        if (reasonCode != ReasonCodes.PLAYER_SESSION_EXPIRED && reasonCode != ReasonCodes.NO_SESSION)
        {
            return false;
        }
        Logger.Log(LogChannel.Accounts, "brainCloud session lost, signing in again");
        LogIn(response => retry(), (reason, error) => giveUp(), PlayerProgression.AuthenticationMethod);
        return true;
    }
}
