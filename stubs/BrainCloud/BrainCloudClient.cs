// Stand-in for the brainCloud client library: BrainCloudWrapper.GetBC(), the client with its services,
// and the callback delegates. Every call goes to the in-process stand-in server (BrainCloudServerStandIn)
// and is answered through its callbacks on a later frame.
using BrainCloud;

public static class BrainCloudWrapper
{
    private static BrainCloudClient s_client;

    /// <summary>The game's shared client (a new one after BrainCloudServerStandIn.Reset).</summary>
    public static BrainCloudClient GetBC()
    {
        if (s_client == null)
        {
            s_client = new BrainCloudClient();
        }
        return s_client;
    }

    internal static void Forget()
    {
        s_client = null;
    }
}

namespace BrainCloud
{
    public delegate void SuccessCallback(string jsonResponse, object cbObject);

    public delegate void FailureCallback(int status, int reasonCode, string jsonError, object cbObject);

    /// <summary>One player's connection: its own session with the shared stand-in server.</summary>
    public class BrainCloudClient
    {
        private readonly BrainCloudAuthentication m_authenticationService;
        private readonly BrainCloudPlayerState m_playerStateService;
        private readonly BrainCloudEntity m_entityService;
        private readonly BrainCloudGlobalEntity m_globalEntityService;
        private readonly BrainCloudEvent m_eventService;
        private readonly BrainCloudSocialLeaderboard m_socialLeaderboardService;
        private readonly BrainCloudGroup m_groupService;

        /// <summary>The server's session id, set when an authentication is answered.</summary>
        internal string m_sessionId;

        /// <summary>What the client knows: true once signed in, false again when a call is refused for the session.</summary>
        internal bool m_authenticated;

        public BrainCloudClient()
        {
            m_authenticationService = new BrainCloudAuthentication(this);
            m_playerStateService = new BrainCloudPlayerState(this);
            m_entityService = new BrainCloudEntity(this);
            m_globalEntityService = new BrainCloudGlobalEntity(this);
            m_eventService = new BrainCloudEvent(this);
            m_socialLeaderboardService = new BrainCloudSocialLeaderboard(this);
            m_groupService = new BrainCloudGroup(this);
        }

        public BrainCloudAuthentication AuthenticationService
        {
            get { return m_authenticationService; }
        }

        public BrainCloudPlayerState PlayerStateService
        {
            get { return m_playerStateService; }
        }

        public BrainCloudEntity EntityService
        {
            get { return m_entityService; }
        }

        public BrainCloudGlobalEntity GlobalEntityService
        {
            get { return m_globalEntityService; }
        }

        public BrainCloudEvent EventService
        {
            get { return m_eventService; }
        }

        public BrainCloudSocialLeaderboard SocialLeaderboardService
        {
            get { return m_socialLeaderboardService; }
        }

        public BrainCloudGroup GroupService
        {
            get { return m_groupService; }
        }

        public BrainCloudGlobalEntity GetGlobalEntityService()
        {
            return m_globalEntityService;
        }

        public bool IsAuthenticated()
        {
            return m_authenticated;
        }
    }
}
