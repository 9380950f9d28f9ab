// Stand-in for the Facebook SDK for Unity (Facebook.Unity): FB.Init, read-permission login and the
// result types the game reads. Sign-in is not available: a login answers, on a later frame, with an
// error, unless a test has named a Facebook user with FB.StandInUser (the stand-in's own control); then it
// succeeds with that user's "user_id" and "access_token". The brainCloud stand-in accepts a Facebook
// sign-in only for that user and token.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }

        IDictionary<string, object> ResultDictionary { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public static class FB
    {
        private static bool s_initialized;
        private static bool s_loggedIn;
        private static string s_userId;
        private static string s_accessToken;

        public static bool IsInitialized
        {
            get { return s_initialized; }
        }

        public static bool IsLoggedIn
        {
            get { return s_loggedIn; }
        }

        /// <summary>Initialises on a later frame, then calls onInitComplete.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            ServiceStandIns.Later(() =>
            {
                s_initialized = true;
                if (onInitComplete != null)
                {
                    onInitComplete();
                }
            });
        }

        /// <summary>Answers on a later frame: an error unless FB.Init has completed and a user is set by StandInUser.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            ServiceStandIns.Later(() =>
            {
                LoginResult result;
                if (!s_initialized)
                {
                    result = LoginResult.Failed("FB.Init has not completed");
                }
                else if (s_userId == null)
                {
                    result = LoginResult.Failed("Facebook sign-in is not available");
                }
                else
                {
                    s_loggedIn = true;
                    Dictionary<string, object> values = new Dictionary<string, object>();
                    values["user_id"] = s_userId;
                    values["access_token"] = s_accessToken;
                    result = new LoginResult(null, values);
                }
                if (callback != null)
                {
                    callback(result);
                }
            });
        }

        #region The stand-in's own controls (not Facebook API)
        /// <summary>Sets the Facebook user that logins succeed as; a null userId takes it away (and logs out).</summary>
        public static void StandInUser(string userId, string accessToken)
        {
            s_userId = userId;
            s_accessToken = accessToken ?? string.Empty;
            if (userId == null)
            {
                s_loggedIn = false;
            }
        }

        /// <summary>For the brainCloud stand-in: whether Facebook knows this user with this token.</summary>
        internal static bool StandInVouchesFor(string userId, string accessToken)
        {
            return s_userId != null && s_userId == userId && s_accessToken == (accessToken ?? string.Empty);
        }

        internal static void StandInReset()
        {
            s_initialized = false;
            s_loggedIn = false;
            s_userId = null;
            s_accessToken = null;
        }
        #endregion

        private sealed class LoginResult : ILoginResult
        {
            private readonly string m_error;
            private readonly IDictionary<string, object> m_values;

            public LoginResult(string error, IDictionary<string, object> values)
            {
                m_error = error;
                m_values = values;
            }

            public static LoginResult Failed(string error)
            {
                Dictionary<string, object> values = new Dictionary<string, object>();
                values["error"] = error;
                return new LoginResult(error, values);
            }

            public string Error
            {
                get { return m_error; }
            }

            public string RawResult
            {
                get { return JsonSerializer.Serialize(m_values); }
            }

            public IDictionary<string, object> ResultDictionary
            {
                get { return m_values; }
            }

            public bool Cancelled
            {
                get { return false; }
            }
        }
    }

    public static class Utilities
    {
        /// <summary>The value under key when there is one of type T; otherwise default(T) and false.</summary>
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
