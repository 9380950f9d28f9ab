// Stand-in for brainCloud's authentication service. Each identity (anonymous id, Facebook user id, Game
// Center id) leads to one profile on the stand-in server, made on a forceCreate sign-in. Facebook and Game
// Center sign-ins are only accepted for the user set by the Facebook and Social stand-ins' controls.
using System.Text.Json.Nodes;
using UnityEngine;

namespace BrainCloud
{
    public class BrainCloudAuthentication
    {
        private readonly BrainCloudClient m_client;
        private string m_profileId = string.Empty;
        private string m_anonymousId = string.Empty;

        internal BrainCloudAuthentication(BrainCloudClient client)
        {
            m_client = client;
        }

        /// <summary>The signed-in profile (set when an authentication is answered), or what Initialize gave.</summary>
        public string ProfileId
        {
            get { return m_profileId; }
        }

        public string AnonymousId
        {
            get { return m_anonymousId; }
        }

        public void Initialize(string profileId, string anonymousId)
        {
            m_profileId = profileId ?? string.Empty;
            m_anonymousId = anonymousId ?? string.Empty;
        }

        /// <summary>Makes a new anonymous id, which AuthenticateAnonymous then uses, and returns it.</summary>
        public string GenerateAnonymousId()
        {
            m_anonymousId = BrainCloudServerStandIn.NewId();
            return m_anonymousId;
        }

        public void AuthenticateAnonymous(bool forceCreate, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            string anonymousId = m_anonymousId;
            BrainCloudServerStandIn.CallWithoutSession(m_client, caller =>
            {
                BrainCloudServerStandIn.RequireId(anonymousId, "The anonymous id");
                return SignIn("Anonymous", anonymousId, forceCreate);
            }, success, failure, cbObject);
        }

        public void AuthenticateFacebook(string facebookUserId, string facebookToken, bool forceCreate, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.CallWithoutSession(m_client, caller =>
            {
                BrainCloudServerStandIn.RequireId(facebookUserId, "The Facebook user id");
                if (!Facebook.Unity.FB.StandInVouchesFor(facebookUserId, facebookToken))
                {
                    throw new BrainCloudServerStandIn.Refusal(403, ReasonCodes.TOKEN_DOES_NOT_MATCH_USER, "Facebook does not vouch for this user and token");
                }
                return SignIn("Facebook", facebookUserId, forceCreate);
            }, success, failure, cbObject);
        }

        public void AuthenticateGameCenter(string gameCenterId, bool forceCreate, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.CallWithoutSession(m_client, caller =>
            {
                BrainCloudServerStandIn.RequireId(gameCenterId, "The Game Center id");
                if (!Social.StandInVouchesFor(gameCenterId))
                {
                    throw new BrainCloudServerStandIn.Refusal(403, ReasonCodes.TOKEN_DOES_NOT_MATCH_USER, "Game Center does not vouch for this player");
                }
                return SignIn("GameCenter", gameCenterId, forceCreate);
            }, success, failure, cbObject);
        }

        private JsonNode SignIn(string identityType, string id, bool forceCreate)
        {
            bool created;
            BrainCloudServerStandIn.Profile profile = BrainCloudServerStandIn.ProfileForIdentity(identityType, id, forceCreate, out created);
            string sessionId = BrainCloudServerStandIn.StartSession(m_client, profile.ProfileId);
            m_profileId = profile.ProfileId;

            // The answer holds only these few fields, while brainCloud's real authentication
            // answer carries many more player fields.
            JsonObject data = new JsonObject();
            data["profileId"] = profile.ProfileId;
            data["playerName"] = profile.PlayerName;
            data["newUser"] = created ? "true" : "false";
            data["sessionId"] = sessionId;
            data["authenticationType"] = identityType;
            data["createdAt"] = profile.CreatedAt;
            return data;
        }
    }
}
