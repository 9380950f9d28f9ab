// Not part of brainCloud's API: the stand-in's own in-process server, shared by every BrainCloudClient in
// the process (two clients are two players on one server). It keeps profiles and sessions here and each
// service's data beside that service, all in memory. A call is answered on a later frame: the server
// handles it then (offline, session and stored data are checked at that moment) and calls the success
// callback with {"status":200,"data":{...}} or the failure callback with status, reason code and
// {"status":..,"reason_code":..,"status_message":".."}. The public members are the controls tests use.
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace BrainCloud
{
    public static class BrainCloudServerStandIn
    {
        private static readonly JsonSerializerOptions s_jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly Dictionary<string, Profile> s_profiles = new Dictionary<string, Profile>();
        private static readonly Dictionary<string, string> s_identities = new Dictionary<string, string>();
        private static readonly Dictionary<string, string> s_sessions = new Dictionary<string, string>();
        private static readonly HashSet<string> s_expiredSessions = new HashSet<string>();
        private static bool s_offline;
        private static bool s_failNext;
        private static int s_failNextStatus;
        private static int s_failNextReason;

        internal sealed class Profile
        {
            public string ProfileId;
            public string PlayerName = string.Empty;
            public long CreatedAt;
        }

        #region Controls (the stand-in's own, not brainCloud API)
        /// <summary>While true every call fails with status 900 and CLIENT_NETWORK_ERROR_TIMEOUT.</summary>
        public static bool Offline
        {
            get { return s_offline; }
            set { s_offline = value; }
        }

        /// <summary>Expires every current session: the clients' calls fail with 403 PLAYER_SESSION_EXPIRED until they authenticate again.</summary>
        public static void ExpireSessions()
        {
            foreach (string sessionId in s_sessions.Keys)
            {
                s_expiredSessions.Add(sessionId);
            }
            s_sessions.Clear();
        }

        /// <summary>The next call made, by any client, fails with this reason code and status.</summary>
        public static void FailNextCall(int reasonCode, int status = 400)
        {
            s_failNext = true;
            s_failNextReason = reasonCode;
            s_failNextStatus = status;
        }

        /// <summary>Forgets everything: profiles, sessions, stored data, controls, the shared client and unanswered calls.</summary>
        public static void Reset()
        {
            s_profiles.Clear();
            s_identities.Clear();
            s_sessions.Clear();
            s_expiredSessions.Clear();
            s_offline = false;
            s_failNext = false;
            BrainCloudEntity.Forget();
            BrainCloudGlobalEntity.Forget();
            BrainCloudEvent.Forget();
            BrainCloudSocialLeaderboard.Forget();
            BrainCloudGroup.Forget();
            BrainCloudWrapper.Forget();
        }
        #endregion

        #region Calls
        /// <summary>A call that needs a session: handler gets the caller's profile id and returns the answer's data.</summary>
        internal static void Call(BrainCloudClient client, Func<string, JsonNode> handler, SuccessCallback success, FailureCallback failure, object cbObject)
        {
            Queue(client, true, handler, success, failure, cbObject);
        }

        /// <summary>An authentication: handler gets null and starts the session itself.</summary>
        internal static void CallWithoutSession(BrainCloudClient client, Func<string, JsonNode> handler, SuccessCallback success, FailureCallback failure, object cbObject)
        {
            Queue(client, false, handler, success, failure, cbObject);
        }

        private static void Queue(BrainCloudClient client, bool needsSession, Func<string, JsonNode> handler, SuccessCallback success, FailureCallback failure, object cbObject)
        {
            Refusal forced = null;
            if (s_failNext)
            {
                s_failNext = false;
                forced = new Refusal(s_failNextStatus, s_failNextReason, "Failed by the stand-in's FailNextCall");
            }
            ServiceStandIns.Later(() => Answer(client, needsSession, handler, forced, success, failure, cbObject));
        }

        private static void Answer(BrainCloudClient client, bool needsSession, Func<string, JsonNode> handler, Refusal forced, SuccessCallback success, FailureCallback failure, object cbObject)
        {
            JsonNode data;
            try
            {
                if (forced != null)
                {
                    throw forced;
                }
                if (s_offline)
                {
                    throw new Refusal(900, ReasonCodes.CLIENT_NETWORK_ERROR_TIMEOUT, "Network error: the server could not be reached");
                }
                data = handler(needsSession ? SessionProfileId(client) : null);
            }
            catch (Refusal refusal)
            {
                if (refusal.ReasonCode == ReasonCodes.PLAYER_SESSION_EXPIRED || refusal.ReasonCode == ReasonCodes.NO_SESSION)
                {
                    client.m_authenticated = false;
                }
                if (failure != null)
                {
                    JsonObject error = new JsonObject();
                    error["status"] = refusal.Status;
                    error["reason_code"] = refusal.ReasonCode;
                    error["status_message"] = refusal.Message;
                    failure(refusal.Status, refusal.ReasonCode, Write(error), cbObject);
                }
                return;
            }
            if (success != null)
            {
                JsonObject response = new JsonObject();
                response["status"] = 200;
                response["data"] = data;
                success(Write(response), cbObject);
            }
        }

        private static string SessionProfileId(BrainCloudClient client)
        {
            string profileId;
            if (client.m_sessionId != null && s_sessions.TryGetValue(client.m_sessionId, out profileId))
            {
                return profileId;
            }
            if (client.m_sessionId != null && s_expiredSessions.Contains(client.m_sessionId))
            {
                throw new Refusal(403, ReasonCodes.PLAYER_SESSION_EXPIRED, "Player session expired");
            }
            throw new Refusal(403, ReasonCodes.NO_SESSION, "No session: authenticate first");
        }
        #endregion

        #region Profiles and sessions
        /// <summary>The profile signed in with this identity ("Anonymous", "Facebook", "GameCenter" and the id), made if absent and forceCreate.</summary>
        internal static Profile ProfileForIdentity(string identityType, string id, bool forceCreate, out bool created)
        {
            string key = identityType + ":" + id;
            string profileId;
            created = false;
            if (s_identities.TryGetValue(key, out profileId))
            {
                return s_profiles[profileId];
            }
            if (!forceCreate)
            {
                throw new Refusal(404, ReasonCodes.MISSING_IDENTITY_ERROR, "No profile has this " + identityType + " identity");
            }
            Profile profile = new Profile();
            profile.ProfileId = NewId();
            profile.CreatedAt = Now();
            s_profiles[profile.ProfileId] = profile;
            s_identities[key] = profile.ProfileId;
            created = true;
            return profile;
        }

        internal static Profile FindProfile(string profileId)
        {
            Profile profile;
            return profileId != null && s_profiles.TryGetValue(profileId, out profile) ? profile : null;
        }

        internal static string PlayerName(string profileId)
        {
            Profile profile = FindProfile(profileId);
            return profile != null ? profile.PlayerName : string.Empty;
        }

        /// <summary>Starts a new session for the client (its previous one ends) and returns its id.</summary>
        internal static string StartSession(BrainCloudClient client, string profileId)
        {
            if (client.m_sessionId != null)
            {
                s_sessions.Remove(client.m_sessionId);
            }
            client.m_sessionId = NewId();
            client.m_authenticated = true;
            s_sessions[client.m_sessionId] = profileId;
            return client.m_sessionId;
        }
        #endregion

        #region Helpers for the services
        internal sealed class Refusal : Exception
        {
            public readonly int Status;
            public readonly int ReasonCode;

            public Refusal(int status, int reasonCode, string message) : base(message)
            {
                Status = status;
                ReasonCode = reasonCode;
            }
        }

        internal static Refusal BadRequest(string message)
        {
            return new Refusal(400, ReasonCodes.INVALID_REQUEST, message);
        }

        /// <summary>Parses a JSON object argument; null or empty text is an empty object.</summary>
        internal static JsonObject ParseObject(string json, string argument)
        {
            if (string.IsNullOrEmpty(json))
            {
                return new JsonObject();
            }
            JsonObject parsed;
            try
            {
                parsed = JsonNode.Parse(json) as JsonObject;
            }
            catch (JsonException)
            {
                parsed = null;
            }
            if (parsed == null)
            {
                throw BadRequest(argument + " is not a JSON object: " + json);
            }
            return parsed;
        }

        internal static string Write(JsonNode node)
        {
            return node == null ? "null" : node.ToJsonString(s_jsonOptions);
        }

        internal static string NewId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>Milliseconds since 1970, as the server stamps records.</summary>
        internal static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        internal static void RequireId(string id, string argument)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw BadRequest(argument + " is empty");
            }
        }
        #endregion
    }
}
