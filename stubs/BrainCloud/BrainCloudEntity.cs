// Stand-in for brainCloud's entity service: the signed-in player's own entities (the cloud save), kept by
// the stand-in server. An entity answers as {"entityId","entityType","version","data":{..},"acl":{..},
// "createdAt","updatedAt"}; versions start at 1 and an update given version -1 skips the version check.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace BrainCloud
{
    /// <summary>
    /// Entities live only in this process's memory and are cleared by
    /// BrainCloudServerStandIn.Reset, whereas brainCloud keeps them on its servers across sessions
    /// and devices.
    /// </summary>
    public class BrainCloudEntity
    {
        /// <summary>Each profile's entities, in creation order.</summary>
        private static readonly Dictionary<string, List<JsonObject>> s_entities = new Dictionary<string, List<JsonObject>>();

        private readonly BrainCloudClient m_client;

        internal BrainCloudEntity(BrainCloudClient client)
        {
            m_client = client;
        }

        /// <summary>Answers the new entity.</summary>
        public void CreateEntity(string entityType, string jsonEntityData, string jsonAclData, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonObject entity = NewEntity(entityType, jsonEntityData, jsonAclData);
                Owned(caller).Add(entity);
                return entity.DeepClone();
            }, success, failure, cbObject);
        }

        /// <summary>Answers {"entities":[..]}, the caller's entities of this type in creation order.</summary>
        public void GetEntitiesByType(string entityType, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonArray entities = new JsonArray();
                foreach (JsonObject entity in Owned(caller))
                {
                    if ((string)entity["entityType"] == entityType)
                    {
                        entities.Add(entity.DeepClone());
                    }
                }
                JsonObject data = new JsonObject();
                data["entities"] = entities;
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>Replaces the data (and the type, and the ACL when given); answers the updated entity.</summary>
        public void UpdateEntity(string entityId, string entityType, string jsonEntityData, string jsonAclData, int version, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonObject entity = Find(Owned(caller), entityId);
                JsonObject entityData = BrainCloudServerStandIn.ParseObject(jsonEntityData, "The entity data");
                JsonObject acl = string.IsNullOrEmpty(jsonAclData) ? null : BrainCloudServerStandIn.ParseObject(jsonAclData, "The ACL");
                CheckVersion(entity, version);
                if (!string.IsNullOrEmpty(entityType))
                {
                    entity["entityType"] = entityType;
                }
                if (acl != null)
                {
                    entity["acl"] = acl;
                }
                Update(entity, entityData);
                return entity.DeepClone();
            }, success, failure, cbObject);
        }

        internal static void Forget()
        {
            s_entities.Clear();
        }

        private static List<JsonObject> Owned(string profileId)
        {
            List<JsonObject> owned;
            if (!s_entities.TryGetValue(profileId, out owned))
            {
                owned = new List<JsonObject>();
                s_entities[profileId] = owned;
            }
            return owned;
        }

        #region Shared with the global entity service
        internal static JsonObject NewEntity(string entityType, string jsonEntityData, string jsonAcl)
        {
            BrainCloudServerStandIn.RequireId(entityType, "The entity type");
            JsonObject entityData = BrainCloudServerStandIn.ParseObject(jsonEntityData, "The entity data");
            JsonObject acl = BrainCloudServerStandIn.ParseObject(jsonAcl, "The ACL");
            long now = BrainCloudServerStandIn.Now();
            JsonObject entity = new JsonObject();
            entity["entityId"] = BrainCloudServerStandIn.NewId();
            entity["entityType"] = entityType;
            entity["version"] = 1;
            entity["data"] = entityData;
            entity["acl"] = acl;
            entity["createdAt"] = now;
            entity["updatedAt"] = now;
            return entity;
        }

        internal static JsonObject Find(List<JsonObject> entities, string entityId)
        {
            foreach (JsonObject entity in entities)
            {
                if ((string)entity["entityId"] == entityId)
                {
                    return entity;
                }
            }
            throw new BrainCloudServerStandIn.Refusal(404, ReasonCodes.ENTITY_NOT_FOUND, "No entity " + entityId);
        }

        /// <summary>version -1 skips the check.</summary>
        internal static void CheckVersion(JsonObject entity, int version)
        {
            int stored = (int)entity["version"];
            if (version != -1 && version != stored)
            {
                throw new BrainCloudServerStandIn.Refusal(400, ReasonCodes.ENTITY_VERSION_MISMATCH,
                    "Version " + version + " does not match the stored version " + stored);
            }
        }

        internal static void Update(JsonObject entity, JsonObject entityData)
        {
            entity["data"] = entityData;
            entity["version"] = (int)entity["version"] + 1;
            entity["updatedAt"] = BrainCloudServerStandIn.Now();
        }
        #endregion
    }
}
