// Stand-in for brainCloud's event service: messages from one player to another, kept by the stand-in
// server until the receiver deletes them. An event answers as {"eventId":<number>,"fromPlayerId",
// "toPlayerId","eventType","eventData":{..},"createdAt"}; with recordLocally the sender keeps a copy,
// listed in its sent events.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace BrainCloud
{
    public class BrainCloudEvent
    {
        /// <summary>
        /// These lists live only in this process's memory and are cleared by
        /// BrainCloudServerStandIn.Reset, unlike brainCloud, which keeps events on its servers.
        /// </summary>
        private static readonly List<JsonObject> s_incoming = new List<JsonObject>();
        private static readonly List<JsonObject> s_sent = new List<JsonObject>();
        private static long s_lastEventId;

        private readonly BrainCloudClient m_client;

        internal BrainCloudEvent(BrainCloudClient client)
        {
            m_client = client;
        }

        /// <summary>jsonEventData may be empty (an empty object). Answers {"eventId"}; an unknown receiver fails with PROFILE_NOT_FOUND.</summary>
        public void SendEvent(string toProfileId, string eventType, string jsonEventData, bool recordLocally, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                BrainCloudServerStandIn.RequireId(eventType, "The event type");
                JsonObject eventData = BrainCloudServerStandIn.ParseObject(jsonEventData, "The event data");
                if (BrainCloudServerStandIn.FindProfile(toProfileId) == null)
                {
                    throw new BrainCloudServerStandIn.Refusal(404, ReasonCodes.PROFILE_NOT_FOUND, "No player " + toProfileId);
                }
                JsonObject sent = new JsonObject();
                sent["eventId"] = ++s_lastEventId;
                sent["fromPlayerId"] = caller;
                sent["toPlayerId"] = toProfileId;
                sent["eventType"] = eventType;
                sent["eventData"] = eventData;
                sent["createdAt"] = BrainCloudServerStandIn.Now();
                s_incoming.Add(sent);
                if (recordLocally)
                {
                    s_sent.Add((JsonObject)sent.DeepClone());
                }
                JsonObject data = new JsonObject();
                data["eventId"] = s_lastEventId;
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>Answers {"incoming_events":[..]} and/or {"sent_events":[..]}, each list as asked for, oldest first.</summary>
        public void GetEvents(bool includeIncomingEvents, bool includeSentEvents, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonObject data = new JsonObject();
                if (includeIncomingEvents)
                {
                    data["incoming_events"] = Events(s_incoming, "toPlayerId", caller);
                }
                if (includeSentEvents)
                {
                    data["sent_events"] = Events(s_sent, "fromPlayerId", caller);
                }
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>Deletes one of the caller's incoming events; answers {"eventId"}, or fails with EVENT_NOT_FOUND.</summary>
        public void DeleteIncomingEvent(string fromPlayerId, ulong eventId, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonObject found = s_incoming.Find(e => (long)e["eventId"] == (long)eventId
                    && (string)e["toPlayerId"] == caller && (string)e["fromPlayerId"] == fromPlayerId);
                if (found == null)
                {
                    throw new BrainCloudServerStandIn.Refusal(404, ReasonCodes.EVENT_NOT_FOUND, "No incoming event " + eventId + " from " + fromPlayerId);
                }
                s_incoming.Remove(found);
                JsonObject data = new JsonObject();
                data["eventId"] = (long)eventId;
                return data;
            }, success, failure, cbObject);
        }

        internal static void Forget()
        {
            s_incoming.Clear();
            s_sent.Clear();
            s_lastEventId = 0;
        }

        private static JsonArray Events(List<JsonObject> events, string playerField, string profileId)
        {
            JsonArray list = new JsonArray();
            foreach (JsonObject stored in events)
            {
                if ((string)stored[playerField] == profileId)
                {
                    list.Add(stored.DeepClone());
                }
            }
            return list;
        }
    }
}
