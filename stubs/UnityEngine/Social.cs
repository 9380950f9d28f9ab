// Stand-in for the Unity engine's Social API (UnityEngine.Social and UnityEngine.SocialPlatforms): the
// local user's Game Center sign-in. Sign-in is not available: Authenticate answers false on a later frame,
// unless a test has set a local user with Social.StandInLocalUser (the stand-in's own control); then it
// answers true and id and userName hold that user. The brainCloud stand-in accepts a Game Center sign-in
// only for that user's id.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }

        string userName { get; }

        bool authenticated { get; }

        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser s_localUser = new LocalUser();
        private static string s_standInId;
        private static string s_standInName;

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }

        #region The stand-in's own controls (not Unity API)
        /// <summary>Sets the Game Center player that sign-in succeeds as; a null id takes it away (and signs out).</summary>
        public static void StandInLocalUser(string id, string userName)
        {
            s_standInId = id;
            s_standInName = userName ?? string.Empty;
            if (id == null)
            {
                s_localUser.SignOut();
            }
        }

        /// <summary>For the brainCloud stand-in: whether Game Center knows this player.</summary>
        internal static bool StandInVouchesFor(string id)
        {
            return s_standInId != null && s_standInId == id;
        }

        internal static void StandInReset()
        {
            s_standInId = null;
            s_standInName = null;
            s_localUser.SignOut();
        }
        #endregion

        private sealed class LocalUser : ILocalUser
        {
            private string m_id = string.Empty;
            private string m_userName = string.Empty;
            private bool m_authenticated;

            public string id
            {
                get { return m_id; }
            }

            public string userName
            {
                get { return m_userName; }
            }

            public bool authenticated
            {
                get { return m_authenticated; }
            }

            public void Authenticate(Action<bool> callback)
            {
                ServiceStandIns.Later(() =>
                {
                    if (s_standInId == null)
                    {
                        SignOut();
                    }
                    else
                    {
                        m_id = s_standInId;
                        m_userName = s_standInName;
                        m_authenticated = true;
                    }
                    if (callback != null)
                    {
                        callback(m_authenticated);
                    }
                });
            }

            public void SignOut()
            {
                m_id = string.Empty;
                m_userName = string.Empty;
                m_authenticated = false;
            }
        }
    }
}
