// Stand-in for brainCloud's player state service: the signed-in player's name on the stand-in server.
using System.Text.Json.Nodes;

namespace BrainCloud
{
    public class BrainCloudPlayerState
    {
        private readonly BrainCloudClient m_client;

        internal BrainCloudPlayerState(BrainCloudClient client)
        {
            m_client = client;
        }

        /// <summary>Answers {"playerName"}.</summary>
        public void UpdatePlayerName(string name, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                BrainCloudServerStandIn.Profile profile = BrainCloudServerStandIn.FindProfile(caller);
                profile.PlayerName = name ?? string.Empty;
                JsonObject data = new JsonObject();
                data["playerName"] = profile.PlayerName;
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>Answers {"profileId","playerName","createdAt"}.</summary>
        public void ReadPlayerState(SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                BrainCloudServerStandIn.Profile profile = BrainCloudServerStandIn.FindProfile(caller);
                // brainCloud's player state answer carries many more fields; this stub answers
                // only these three.
                JsonObject data = new JsonObject();
                data["profileId"] = profile.ProfileId;
                data["playerName"] = profile.PlayerName;
                data["createdAt"] = profile.CreatedAt;
                return data;
            }, success, failure, cbObject);
        }
    }
}
