// Stand-in for Unity's UNET matchmaking (UnityEngine.Networking.Match, UnityEngine.Networking.Types, and
// UnityEngine.Networking.Utility): NetworkMatch asks the matchmaker to list, create, join and destroy
// matches. The matchmaker is in this process: one match list shared by every NetworkMatch, as two devices
// share the service. Each request is worked on and answered through the caller's delegate at the end of a
// later frame, and only while the NetworkMatch that asked still exists. baseUri is kept, never contacted.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Types
{
    public enum NetworkID : ulong
    {
        Invalid = ulong.MaxValue
    }

    /// <summary>The matchmaker's proof that its holder created or joined a match.</summary>
    public class NetworkAccessToken
    {
        internal readonly string m_token = Guid.NewGuid().ToString("N");
    }
}

namespace UnityEngine.Networking
{
    public static class Utility
    {
        private static readonly Dictionary<NetworkID, NetworkAccessToken> s_tokens = new Dictionary<NetworkID, NetworkAccessToken>();

        public static void SetAccessTokenForNetwork(NetworkID netId, NetworkAccessToken accessToken)
        {
            s_tokens[netId] = accessToken;
        }

        internal static void Reset()
        {
            s_tokens.Clear();
        }
    }
}

namespace UnityEngine.Networking.Match
{
    /// <summary>What a create or join answers: the match to Listen or Connect on.</summary>
    public class MatchInfo
    {
        public NetworkID networkId { get; internal set; }
        public NetworkAccessToken accessToken { get; internal set; }
    }

    /// <summary>A listed match, as it was when the list was made.</summary>
    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }
        public string name { get; internal set; }
        public int maxSize { get; internal set; }
        public int currentSize { get; internal set; }
    }

    public class NetworkMatch : MonoBehaviour
    {
        public delegate void BasicResponseDelegate(bool success, string extendedInfo);
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        private class HostedMatch
        {
            public NetworkID Id;
            public string Name;
            public int MaxSize;
            public int CurrentSize;
            public bool Advertise;
            public string Password;
            public int Elo;
            public int Domain;
        }

        private static readonly List<HostedMatch> s_matches = new List<HostedMatch>();
        private static ulong s_nextId = 1;

        public Uri baseUri;

        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            StandInNetwork.Post(() =>
            {
                // Open places only, closest skill first, then oldest first.
                IEnumerable<HostedMatch> found = s_matches
                    .Where(m => m.Advertise && m.CurrentSize < m.MaxSize && m.Domain == requestDomain)
                    .Where(m => string.IsNullOrEmpty(matchNameFilter) || m.Name.Contains(matchNameFilter))
                    .Where(m => !filterOutPrivateMatchesFromResults || string.IsNullOrEmpty(m.Password))
                    .OrderBy(m => Math.Abs((long)m.Elo - eloScoreTarget))
                    .Skip(startPageNumber * resultPageSize)
                    .Take(resultPageSize);
                List<MatchInfoSnapshot> page = new List<MatchInfoSnapshot>();
                foreach (HostedMatch match in found)
                {
                    MatchInfoSnapshot snapshot = new MatchInfoSnapshot();
                    snapshot.networkId = match.Id;
                    snapshot.name = match.Name;
                    snapshot.maxSize = match.MaxSize;
                    snapshot.currentSize = match.CurrentSize;
                    page.Add(snapshot);
                }
                Answer(callback, true, "", page);
            });
        }

        /// <summary>The creator takes the first place; a match not advertised is only found by its network ID.</summary>
        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            StandInNetwork.Post(() =>
            {
                HostedMatch match = new HostedMatch();
                match.Id = (NetworkID)s_nextId++;
                match.Name = matchName;
                match.MaxSize = (int)matchSize;
                match.CurrentSize = 1;
                match.Advertise = matchAdvertise;
                match.Password = matchPassword;
                match.Elo = eloScoreForMatch;
                match.Domain = requestDomain;
                s_matches.Add(match);
                Answer(callback, true, "", NewMatchInfo(match));
            });
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            StandInNetwork.Post(() =>
            {
                HostedMatch match = Find(netId, requestDomain);
                if (match == null)
                {
                    Answer<MatchInfo>(callback, false, "No such match", null);
                }
                else if (!string.IsNullOrEmpty(match.Password) && match.Password != matchPassword)
                {
                    Answer<MatchInfo>(callback, false, "Wrong password", null);
                }
                else if (match.CurrentSize >= match.MaxSize)
                {
                    Answer<MatchInfo>(callback, false, "Match is full", null);
                }
                else
                {
                    match.CurrentSize++;
                    Answer(callback, true, "", NewMatchInfo(match));
                }
            });
        }

        /// <summary>Removes the match; the server stops listening for it and its clients are dropped.</summary>
        public void DestroyMatch(NetworkID netId, int requestDomain, BasicResponseDelegate callback)
        {
            StandInNetwork.Post(() =>
            {
                HostedMatch match = Find(netId, requestDomain);
                if (match != null)
                {
                    s_matches.Remove(match);
                    NetworkServer.MatchDestroyed(netId);
                }
                if (this != null && callback != null)
                {
                    callback(match != null, match != null ? "" : "No such match");
                }
            });
        }

        internal static void Reset()
        {
            s_matches.Clear();
            s_nextId = 1;
        }

        /// <summary>The answer reaches the caller only while the NetworkMatch that asked still exists.</summary>
        private void Answer<T>(DataResponseDelegate<T> callback, bool success, string extendedInfo, T responseData)
        {
            if (this != null && callback != null)
            {
                callback(success, extendedInfo, responseData);
            }
        }

        private static HostedMatch Find(NetworkID netId, int domain)
        {
            return s_matches.Find(m => m.Id == netId && m.Domain == domain);
        }

        private static MatchInfo NewMatchInfo(HostedMatch match)
        {
            MatchInfo info = new MatchInfo();
            info.networkId = match.Id;
            info.accessToken = new NetworkAccessToken();
            return info;
        }
    }
}
