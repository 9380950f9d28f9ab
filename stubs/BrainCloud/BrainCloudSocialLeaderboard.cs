// Stand-in for brainCloud's social leaderboard service: one score per player per leaderboard (the latest
// posted is kept), ranked by the stand-in server when read. Rank 1 is the best for the sort order asked
// for; equal scores rank in the order they were posted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace BrainCloud
{
    public class BrainCloudSocialLeaderboard
    {
        public enum SortOrder
        {
            HIGH_TO_LOW,
            LOW_TO_HIGH
        }

        private sealed class Score
        {
            public string ProfileId;
            public long Value;
            public JsonObject Data;
            public long UpdatedAt;
            public long Sequence;
        }

        private static readonly Dictionary<string, List<Score>> s_leaderboards = new Dictionary<string, List<Score>>();
        private static long s_lastSequence;

        private readonly BrainCloudClient m_client;

        internal BrainCloudSocialLeaderboard(BrainCloudClient client)
        {
            m_client = client;
        }

        /// <summary>Replaces the caller's score on the leaderboard (made on first post); answers {"leaderboardId","score"}.</summary>
        public void PostScoreToLeaderboard(string leaderboardId, long score, string jsonOtherData, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                BrainCloudServerStandIn.RequireId(leaderboardId, "The leaderboard id");
                JsonObject otherData = BrainCloudServerStandIn.ParseObject(jsonOtherData, "The other data");
                List<Score> scores;
                // brainCloud fails a post to a leaderboard that is not configured on the server;
                // this stub makes one silently on the first post to any non-empty id.
                if (!s_leaderboards.TryGetValue(leaderboardId, out scores))
                {
                    scores = new List<Score>();
                    s_leaderboards[leaderboardId] = scores;
                }
                scores.RemoveAll(s => s.ProfileId == caller);
                Score posted = new Score();
                posted.ProfileId = caller;
                posted.Value = score;
                posted.Data = otherData;
                posted.UpdatedAt = BrainCloudServerStandIn.Now();
                posted.Sequence = ++s_lastSequence;
                scores.Add(posted);
                JsonObject data = new JsonObject();
                data["leaderboardId"] = leaderboardId;
                data["score"] = score;
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>
        /// The entries from beforeCount above to afterCount below the caller (none when the caller has no score):
        /// answers {"leaderboardId","sortOrder","leaderboardSize" (when asked),"leaderboard":[{"playerId","playerName",
        /// "score","data","rank","updatedAt"}],"moreBefore","moreAfter"}.
        /// </summary>
        public void GetGlobalLeaderboardView(string leaderboardId, SortOrder sort, int beforeCount, int afterCount, bool includeLeaderboardSize, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                List<Score> scores;
                List<Score> ranked = s_leaderboards.TryGetValue(leaderboardId ?? string.Empty, out scores)
                    ? (sort == SortOrder.HIGH_TO_LOW ? scores.OrderByDescending(s => s.Value) : scores.OrderBy(s => s.Value)).ThenBy(s => s.Sequence).ToList()
                    : new List<Score>();
                int mine = ranked.FindIndex(s => s.ProfileId == caller);
                int first = mine < 0 ? 0 : Math.Max(0, mine - Math.Max(0, beforeCount));
                int last = mine < 0 ? -1 : Math.Min(ranked.Count - 1, mine + Math.Max(0, afterCount));
                JsonArray entries = new JsonArray();
                for (int i = first; i <= last; i++)
                {
                    JsonObject entry = new JsonObject();
                    entry["playerId"] = ranked[i].ProfileId;
                    entry["playerName"] = BrainCloudServerStandIn.PlayerName(ranked[i].ProfileId);
                    entry["score"] = ranked[i].Value;
                    entry["data"] = ranked[i].Data.DeepClone();
                    entry["rank"] = i + 1;
                    entry["updatedAt"] = ranked[i].UpdatedAt;
                    entries.Add(entry);
                }
                JsonObject data = new JsonObject();
                data["leaderboardId"] = leaderboardId;
                data["sortOrder"] = sort.ToString();
                if (includeLeaderboardSize)
                {
                    data["leaderboardSize"] = ranked.Count;
                }
                data["leaderboard"] = entries;
                data["moreBefore"] = mine >= 0 && first > 0;
                data["moreAfter"] = mine >= 0 && last < ranked.Count - 1;
                return data;
            }, success, failure, cbObject);
        }

        internal static void Forget()
        {
            s_leaderboards.Clear();
            s_lastSequence = 0;
        }
    }
}
