// Stand-in for brainCloud's group service: groups kept by the stand-in server. A group answers as
// {"groupId","groupType","name","ownerId","memberCount","isOpenGroup","acl":{..},"data":{..},"version",
// "createdAt","updatedAt","members":{"<profileId>":{"role":"OWNER"|"MEMBER","attributes":{..},"playerName"}}}.
// An open group takes a joining player at once as a MEMBER; a closed one refuses. When the owner leaves,
// the longest-standing member becomes the owner; the last member leaving deletes the group.
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace BrainCloud
{
    public class BrainCloudGroup
    {
        private sealed class Group
        {
            public string GroupId;
            public string GroupType;
            public string Name;
            public bool IsOpen;
            public JsonObject Acl;
            public JsonObject Data;
            public JsonObject DefaultMemberAttributes;
            public int Version;
            public long CreatedAt;
            public long UpdatedAt;
            public readonly List<Member> Members = new List<Member>();
        }

        private sealed class Member
        {
            public string ProfileId;
            public string Role;
            public JsonObject Attributes;
        }

        private const string RoleOwner = "OWNER";
        private const string RoleMember = "MEMBER";

        /// <summary>Every group, in creation order.</summary>
        private static readonly List<Group> s_groups = new List<Group>();

        private readonly BrainCloudClient m_client;

        internal BrainCloudGroup(BrainCloudClient client)
        {
            m_client = client;
        }

        /// <summary>The caller becomes the OWNER; jsonAcl may be null ({"member":2,"other":0}). Answers the group.</summary>
        public void CreateGroup(string name, string groupType, bool isOpenGroup, string jsonAcl, string jsonData, string jsonOwnerAttributes, string jsonDefaultMemberAttributes, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                BrainCloudServerStandIn.RequireId(name, "The group name");
                BrainCloudServerStandIn.RequireId(groupType, "The group type");
                Group group = new Group();
                group.GroupId = BrainCloudServerStandIn.NewId();
                group.GroupType = groupType;
                group.Name = name;
                group.IsOpen = isOpenGroup;
                group.Acl = string.IsNullOrEmpty(jsonAcl) ? new JsonObject { ["member"] = 2, ["other"] = 0 } : BrainCloudServerStandIn.ParseObject(jsonAcl, "The ACL");
                group.Data = BrainCloudServerStandIn.ParseObject(jsonData, "The group data");
                group.DefaultMemberAttributes = BrainCloudServerStandIn.ParseObject(jsonDefaultMemberAttributes, "The default member attributes");
                group.Version = 1;
                group.CreatedAt = group.UpdatedAt = BrainCloudServerStandIn.Now();
                AddMember(group, caller, RoleOwner, BrainCloudServerStandIn.ParseObject(jsonOwnerAttributes, "The owner attributes"));
                s_groups.Add(group);
                return Describe(group, true);
            }, success, failure, cbObject);
        }

        /// <summary>Answers the group.</summary>
        public void ReadGroup(string groupId, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller => Describe(Find(groupId), true), success, failure, cbObject);
        }

        /// <summary>Answers {"groups":[..],"requested":[]}: the caller's groups without their "members".</summary>
        public void GetMyGroups(SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                JsonArray groups = new JsonArray();
                foreach (Group group in s_groups)
                {
                    if (FindMember(group, caller) != null)
                    {
                        groups.Add(Describe(group, false));
                    }
                }
                JsonObject data = new JsonObject();
                data["groups"] = groups;
                // brainCloud lists the caller's pending requests to join closed groups under
                // "requested"; this stub makes no such requests, so it always answers an empty
                // array.
                data["requested"] = new JsonArray();
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>
        /// Pages through every group, as GlobalEntity's GetPage does its entities: the criteria are paths into
        /// a group as GetMyGroups answers it ("groupType", "isOpenGroup"). Answers {"results":{"count","page",
        /// "items":[..],..},"context"}.
        /// </summary>
        public void ListGroupsPage(string jsonContext, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller => BrainCloudGlobalEntity.Page(jsonContext, s_groups.ConvertAll(group => Describe(group, false))), success, failure, cbObject);
        }

        /// <summary>Joins an open group as a MEMBER (a member joining again changes nothing); a closed one fails with GROUP_CLOSED. Answers the group.</summary>
        public void JoinGroup(string groupId, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                Group group = Find(groupId);
                if (FindMember(group, caller) == null)
                {
                    // brainCloud takes a join to a closed group as a request to join, which the
                    // group can later accept; this stub refuses it at once with GROUP_CLOSED and
                    // records nothing.
                    if (!group.IsOpen)
                    {
                        throw new BrainCloudServerStandIn.Refusal(403, ReasonCodes.GROUP_CLOSED, "Group " + groupId + " is not open");
                    }
                    AddMember(group, caller, RoleMember, (JsonObject)group.DefaultMemberAttributes.DeepClone());
                }
                return Describe(group, true);
            }, success, failure, cbObject);
        }

        /// <summary>Answers {"groupId","memberCount"} (0 when the group is gone).</summary>
        public void LeaveGroup(string groupId, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                Group group = Find(groupId);
                Member leaving = RequireMember(group, caller);
                group.Members.Remove(leaving);
                if (group.Members.Count == 0)
                {
                    s_groups.Remove(group);
                }
                else if (leaving.Role == RoleOwner)
                {
                    group.Members[0].Role = RoleOwner;
                }
                JsonObject data = new JsonObject();
                data["groupId"] = groupId;
                data["memberCount"] = group.Members.Count;
                return data;
            }, success, failure, cbObject);
        }

        /// <summary>Only the owner may, and not to itself (that is LeaveGroup). Answers the group.</summary>
        public void RemoveGroupMember(string groupId, string profileId, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                Group group = Find(groupId);
                // brainCloud also gives groups an ADMIN role that may remove members; this stub
                // has only OWNER and MEMBER, so only the owner passes this check.
                if (RequireMember(group, caller).Role != RoleOwner)
                {
                    throw new BrainCloudServerStandIn.Refusal(403, ReasonCodes.NOT_GROUP_OWNER, "Only the owner may remove members");
                }
                if (profileId == caller)
                {
                    throw BrainCloudServerStandIn.BadRequest("The owner leaves with LeaveGroup");
                }
                group.Members.Remove(RequireMember(group, profileId));
                return Describe(group, true);
            }, success, failure, cbObject);
        }

        /// <summary>Answers {"<profileId>":{"role","attributes","playerName"},..}.</summary>
        public void ReadGroupMembers(string groupId, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller => Members(Find(groupId)), success, failure, cbObject);
        }

        /// <summary>Members only; version -1 skips the check, a mismatch fails with ENTITY_VERSION_MISMATCH. Answers the group.</summary>
        public void UpdateGroupData(string groupId, int version, string jsonData, SuccessCallback success = null, FailureCallback failure = null, object cbObject = null)
        {
            BrainCloudServerStandIn.Call(m_client, caller =>
            {
                Group group = Find(groupId);
                // The stored ACL is never read here, so any member may replace the data whatever
                // its "member" level; brainCloud applies the group's ACL to members' writes.
                RequireMember(group, caller);
                JsonObject groupData = BrainCloudServerStandIn.ParseObject(jsonData, "The group data");
                if (version != -1 && version != group.Version)
                {
                    throw new BrainCloudServerStandIn.Refusal(400, ReasonCodes.ENTITY_VERSION_MISMATCH,
                        "Version " + version + " does not match the group's version " + group.Version);
                }
                group.Data = groupData;
                group.Version++;
                group.UpdatedAt = BrainCloudServerStandIn.Now();
                return Describe(group, true);
            }, success, failure, cbObject);
        }

        internal static void Forget()
        {
            s_groups.Clear();
        }

        private static Group Find(string groupId)
        {
            Group group = s_groups.Find(g => g.GroupId == groupId);
            if (group == null)
            {
                throw new BrainCloudServerStandIn.Refusal(404, ReasonCodes.GROUP_NOT_FOUND, "No group " + groupId);
            }
            return group;
        }

        private static Member FindMember(Group group, string profileId)
        {
            return group.Members.Find(m => m.ProfileId == profileId);
        }

        private static Member RequireMember(Group group, string profileId)
        {
            Member member = FindMember(group, profileId);
            if (member == null)
            {
                throw new BrainCloudServerStandIn.Refusal(403, ReasonCodes.NOT_GROUP_MEMBER, profileId + " is not a member of group " + group.GroupId);
            }
            return member;
        }

        private static void AddMember(Group group, string profileId, string role, JsonObject attributes)
        {
            Member member = new Member();
            member.ProfileId = profileId;
            member.Role = role;
            member.Attributes = attributes;
            group.Members.Add(member);
        }

        private static JsonObject Describe(Group group, bool withMembers)
        {
            JsonObject data = new JsonObject();
            data["groupId"] = group.GroupId;
            data["groupType"] = group.GroupType;
            data["name"] = group.Name;
            data["ownerId"] = group.Members.Find(m => m.Role == RoleOwner).ProfileId;
            data["memberCount"] = group.Members.Count;
            data["isOpenGroup"] = group.IsOpen;
            data["acl"] = group.Acl.DeepClone();
            data["data"] = group.Data.DeepClone();
            data["version"] = group.Version;
            data["createdAt"] = group.CreatedAt;
            data["updatedAt"] = group.UpdatedAt;
            if (withMembers)
            {
                data["members"] = Members(group);
            }
            return data;
        }

        private static JsonObject Members(Group group)
        {
            JsonObject members = new JsonObject();
            foreach (Member member in group.Members)
            {
                JsonObject entry = new JsonObject();
                entry["role"] = member.Role;
                entry["attributes"] = member.Attributes.DeepClone();
                entry["playerName"] = BrainCloudServerStandIn.PlayerName(member.ProfileId);
                members[member.ProfileId] = entry;
            }
            return members;
        }
    }
}
