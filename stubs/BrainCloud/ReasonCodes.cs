// Stand-in for brainCloud's reason codes: the values are this stand-in's own. A failure answers with an
// HTTP-like status and one of these.
namespace BrainCloud
{
    public static class ReasonCodes
    {
        /// <summary>A bad argument or JSON that does not parse (status 400).</summary>
        public const int INVALID_REQUEST = 40001;

        /// <summary>A version given to an update or delete is not the stored one (status 400); groups use it too.</summary>
        public const int ENTITY_VERSION_MISMATCH = 40002;

        /// <summary>The client has never authenticated, or its session was forgotten (status 403).</summary>
        public const int NO_SESSION = 40301;

        /// <summary>The session has expired; the client must authenticate again (status 403).</summary>
        public const int PLAYER_SESSION_EXPIRED = 40302;

        /// <summary>A Facebook or Game Center sign-in the identity provider does not vouch for (status 403).</summary>
        public const int TOKEN_DOES_NOT_MATCH_USER = 40303;

        /// <summary>Joining a group that is not open (status 403).</summary>
        public const int GROUP_CLOSED = 40304;

        /// <summary>Only the group's owner may do this (status 403).</summary>
        public const int NOT_GROUP_OWNER = 40305;

        /// <summary>The caller (or the named player) is not a member of the group (status 403).</summary>
        public const int NOT_GROUP_MEMBER = 40306;

        /// <summary>Sign-in with an identity no profile has, without forceCreate (status 404).</summary>
        public const int MISSING_IDENTITY_ERROR = 40401;

        /// <summary>No such entity (status 404).</summary>
        public const int ENTITY_NOT_FOUND = 40402;

        /// <summary>No such player profile (status 404).</summary>
        public const int PROFILE_NOT_FOUND = 40403;

        /// <summary>No such incoming event (status 404).</summary>
        public const int EVENT_NOT_FOUND = 40404;

        /// <summary>No such group (status 404).</summary>
        public const int GROUP_NOT_FOUND = 40405;

        /// <summary>The server could not be reached (status 900).</summary>
        public const int CLIENT_NETWORK_ERROR_TIMEOUT = 90001;
    }
}
