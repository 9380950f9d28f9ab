// Stand-in for brainCloud's global entity service: entities shared by every player, kept by the stand-in
// server. An entity answers as {"entityId","entityType","version","data":{..},"acl":{..},"ownerId",
// "timeToLive","createdAt","updatedAt"} (timeToLive is kept and returned, nothing expires). Criteria are
// JSON objects of dotted paths into the entity ("entityType", "ownerId", "data.Track"): a plain value must
// be equal, {"$ne":value} must differ. Sort criteria are dotted paths with 1 (ascending) or -1
// (descending), applied in key order; ties keep creation order. Any player may update or delete.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BrainCloud
{
    public class BrainCloudGlobalEntity
    {
        /// <summary>Every global entity, in creation order.</summary>
        private static readonly List<JsonObject> s_entities = new List<JsonObject>();

        private readonly BrainCloudClient m_client;

        internal BrainCloudGlobalEntity(BrainCloudClient client)
        {
            m_client = client;
        }

        /// <summary>The caller owns the new entity (version 1); answers it.</summary>
        public void CreateEntity(string entityType, long timeToLive, string jsonEntityAcl, string jsonEntityData, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonObject entity = BrainCloudEntity.NewEntity(entityType, jsonEntityData, jsonEntityAcl);
                entity["ownerId"] = caller;
                // This stub only stores timeToLive. brainCloud removes a global entity once a
                // positive timeToLive, in milliseconds, has passed.
                entity["timeToLive"] = timeToLive;
                s_entities.Add(entity);
                return entity.DeepClone();
            }, success, failure, cbObject);
        }

        /// <summary>Answers {"entityList":[..],"entityListCount":n}: at most maxReturn matches, sorted by orderByJson (may be empty).</summary>
        public void GetList(string whereJson, string orderByJson, int maxReturn, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                List<JsonObject> found = Select(s_entities, BrainCloudServerStandIn.ParseObject(whereJson, "The where criteria"),
                    BrainCloudServerStandIn.ParseObject(orderByJson, "The order"));
                JsonArray list = new JsonArray();
                foreach (JsonObject entity in found.Take(Math.Max(0, maxReturn)))
                {
                    list.Add(entity.DeepClone());
                }
                JsonObject data = new JsonObject();
                data["entityList"] = list;
                data["entityListCount"] = list.Count;
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>Answers {"entityListCount":n}.</summary>
        public void GetListCount(string whereJson, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonObject data = new JsonObject();
                data["entityListCount"] = Select(s_entities, BrainCloudServerStandIn.ParseObject(whereJson, "The where criteria"), null).Count;
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>
        /// contextJson: {"pagination":{"rowsPerPage":r,"pageNumber":p},"searchCriteria":{..},"sortCriteria":{..}}, pages
        /// numbered from 1. Answers {"results":{"count":total,"page":p,"items":[..],"moreAfter":b,"moreBefore":b},"context":"<the context JSON>"}.
        /// </summary>
        public void GetPage(string contextJson, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller => Page(contextJson, s_entities), success, failure, cbObject);
        }

        /// <summary>The page of these records that contextJson asks for, as GetPage answers it; the group service pages with it too.</summary>
        internal static JsonObject Page(string contextJson, List<JsonObject> records)
        {
            JsonObject context = BrainCloudServerStandIn.ParseObject(contextJson, "The context");
            JsonObject pagination = context["pagination"] as JsonObject ?? new JsonObject();
            int rows = IntOr(pagination["rowsPerPage"], 100);
            int page = IntOr(pagination["pageNumber"], 1);
            if (rows < 1 || page < 1)
            {
                throw BrainCloudServerStandIn.BadRequest("rowsPerPage and pageNumber must be at least 1");
            }
            List<JsonObject> found = Select(records, context["searchCriteria"] as JsonObject, context["sortCriteria"] as JsonObject);
            int start = (page - 1) * rows;
            JsonArray items = new JsonArray();
            foreach (JsonObject entity in found.Skip(start).Take(rows))
            {
                items.Add(entity.DeepClone());
            }
            JsonObject results = new JsonObject();
            results["count"] = found.Count;
            results["page"] = page;
            results["items"] = items;
            results["moreAfter"] = start + rows < found.Count;
            results["moreBefore"] = page > 1 && found.Count > 0;
            JsonObject data = new JsonObject();
            data["results"] = results;
            data["context"] = BrainCloudServerStandIn.Write(context);
            return data;
        }

        /// <summary>Replaces the data; version -1 skips the check, a mismatch fails with ENTITY_VERSION_MISMATCH. Answers the entity.</summary>
        public void UpdateEntity(string entityId, int version, string jsonEntityData, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonObject entity = BrainCloudEntity.Find(s_entities, entityId);
                JsonObject entityData = BrainCloudServerStandIn.ParseObject(jsonEntityData, "The entity data");
                BrainCloudEntity.CheckVersion(entity, version);
                // The stored ACL is never read, so any caller may update the entity here.
                // brainCloud lets only the owner, or players the ACL grants write access, change a
                // global entity.
                BrainCloudEntity.Update(entity, entityData);
                return entity.DeepClone();
            }, success, failure, cbObject);
        }

        /// <summary>Deletes with the same version check; answers {"entityId"}.</summary>
        public void DeleteEntity(string entityId, int version, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonObject entity = BrainCloudEntity.Find(s_entities, entityId);
                BrainCloudEntity.CheckVersion(entity, version);
                // Deleting skips the ACL in the same way, while brainCloud refuses a caller who is
                // not the owner and has no write access.
                s_entities.Remove(entity);
                JsonObject data = new JsonObject();
                data["entityId"] = entityId;
                return data;
            }, success, failure, cbObject);
        }

        internal static void Forget()
        {
            s_entities.Clear();
        }

        #region Criteria
        private static List<JsonObject> Select(List<JsonObject> records, JsonObject criteria, JsonObject sort)
        {
            criteria = criteria ?? new JsonObject();
            foreach (KeyValuePair<string, JsonNode> condition in criteria)
            {
                JsonObject operators = condition.Value as JsonObject;
                if (operators != null && operators.Any(o => o.Key.StartsWith("$") && o.Key != "$ne"))
                {
                    // Every query operator other than $ne is refused here, while brainCloud's
                    // where criteria also take other MongoDB-style operators such as $gt and $in.
                    throw BrainCloudServerStandIn.BadRequest("The stand-in only knows the $ne operator: " + condition.Key);
                }
            }
            List<KeyValuePair<string, int>> keys = new List<KeyValuePair<string, int>>();
            if (sort != null)
            {
                foreach (KeyValuePair<string, JsonNode> key in sort)
                {
                    double direction = Rank(key.Value) == 1 ? Number(key.Value) : 0;
                    if (direction == 0)
                    {
                        throw BrainCloudServerStandIn.BadRequest("Sort " + key.Key + " must be 1 or -1");
                    }
                    keys.Add(new KeyValuePair<string, int>(key.Key, direction > 0 ? 1 : -1));
                }
            }
            IEnumerable<JsonObject> found = records.Where(e => Matches(e, criteria));
            if (keys.Count > 0)
            {
                // OrderBy is a stable sort, so ties keep creation order.
                found = found.OrderBy(e => e, Comparer<JsonObject>.Create((a, b) =>
                {
                    foreach (KeyValuePair<string, int> key in keys)
                    {
                        int order = Compare(ValueAt(a, key.Key), ValueAt(b, key.Key)) * key.Value;
                        if (order != 0)
                        {
                            return order;
                        }
                    }
                    return 0;
                }));
            }
            return found.ToList();
        }

        private static bool Matches(JsonObject entity, JsonObject criteria)
        {
            foreach (KeyValuePair<string, JsonNode> condition in criteria)
            {
                JsonNode value = ValueAt(entity, condition.Key);
                JsonObject operators = condition.Value as JsonObject;
                bool matches = operators != null && operators.ContainsKey("$ne")
                    ? !Same(value, operators["$ne"])
                    : Same(value, condition.Value);
                if (!matches)
                {
                    return false;
                }
            }
            return true;
        }

        private static JsonNode ValueAt(JsonNode node, string path)
        {
            foreach (string part in path.Split('.'))
            {
                JsonObject parent = node as JsonObject;
                if (parent == null || !parent.TryGetPropertyValue(part, out node))
                {
                    return null;
                }
            }
            return node;
        }

        /// <summary>Missing or null, then numbers, strings, false, true, then objects and arrays.</summary>
        private static int Rank(JsonNode node)
        {
            switch (node == null ? JsonValueKind.Null : node.GetValueKind())
            {
                case JsonValueKind.Number:
                    return 1;
                case JsonValueKind.String:
                    return 2;
                case JsonValueKind.False:
                    return 3;
                case JsonValueKind.True:
                    return 4;
                case JsonValueKind.Object:
                case JsonValueKind.Array:
                    return 5;
                default:
                    return 0;
            }
        }

        private static double Number(JsonNode node)
        {
            return double.Parse(node.ToJsonString(), CultureInfo.InvariantCulture);
        }

        private static int Compare(JsonNode a, JsonNode b)
        {
            int rank = Rank(a);
            if (rank != Rank(b))
            {
                return rank.CompareTo(Rank(b));
            }
            if (rank == 1)
            {
                return Number(a).CompareTo(Number(b));
            }
            if (rank == 2)
            {
                return string.CompareOrdinal(a.GetValue<string>(), b.GetValue<string>());
            }
            return 0;
        }

        private static bool Same(JsonNode a, JsonNode b)
        {
            return Rank(a) == 5 ? JsonNode.DeepEquals(a, b) : Rank(a) == Rank(b) && Compare(a, b) == 0;
        }

        private static int IntOr(JsonNode node, int fallback)
        {
            if (node == null)
            {
                return fallback;
            }
            if (Rank(node) != 1)
            {
                throw BrainCloudServerStandIn.BadRequest("Not a number: " + node.ToJsonString());
            }
            return (int)Number(node);
        }
        #endregion
    }
}
