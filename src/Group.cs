/*
 * Holds one group's state and converts it to and from JSON. Name, ids, member count and version
 * come from the top level of the JSON, while area, privacy, wins and level sit inside a nested
 * "data" object. SerialiseCustomData writes only that nested part, using the same keys that
 * DeserialiseGroupData reads back.
 */
using System.Collections.Generic;

public class Group
{
    public enum GroupRole
    {
        Member,
        CoLeader,
        Leader
    }

    /// <summary>
    /// These line up by index with GroupRole, so (int)GroupRole.Leader, which is 2, gives "LEADER".
    /// </summary>
    public static readonly string[] GroupRoleNames = { "MEMBER", "COLEADER", "LEADER" };

    public class Member
    {
        public string ID;
        public string Name;
        public GroupRole Role;
    }

    public string Name;
    public string Area;
    public string Privacy;
    public string GroupID;
    public string OwnerID;
    public int MembersOnline;
    public int NumMembers;
    public GroupRole MyRole;
    public List<Member> Members;
    public int Level;
    public int NumWins;
    public int Version;

    public Group()
    {
        Name = string.Empty;
        Area = string.Empty;
        Privacy = string.Empty;
        GroupID = string.Empty;
        OwnerID = string.Empty;
        NumMembers = 0;
        MembersOnline = 0;
        // Level starts at 1, not 0, so a group with no level in its data stays at level 1.
        Level = 1;
        NumWins = 0;
    }

    /// <summary>
    /// Writes the four custom fields under the keys DeserialiseGroupData reads from "data". Privacy
    /// is stored under "openGroup".
    /// </summary>
    public JSONObject SerialiseCustomData()
    {
        JSONObject jsonData = new JSONObject();
        jsonData.AddField("area", Area);
        jsonData.AddField("openGroup", Privacy);
        jsonData.AddField("numWins", NumWins);
        jsonData.AddField("level", Level);
        return jsonData;
    }

    public void DeserialiseGroupData(string json)
    {
        DeserialiseGroupData(new JSONObject(json));
    }

    /// <summary>
    /// Each field is passed by ref so the Utils helper can write the parsed value straight into it.
    /// </summary>
    public void DeserialiseGroupData(JSONObject serialisedData)
    {
        Utils.GetStringFromJSON(serialisedData, "name", ref Name);
        Utils.GetStringFromJSON(serialisedData, "groupId", ref GroupID);
        Utils.GetStringFromJSON(serialisedData, "ownerId", ref OwnerID);
        Utils.GetIntFromJSON(serialisedData, "memberCount", ref NumMembers);
        Utils.GetIntFromJSON(serialisedData, "version", ref Version);

        // Without a "data" field, Area, Privacy, NumWins and Level keep their current values.
        if (serialisedData.HasField("data"))
        {
            JSONObject customData = serialisedData.GetField("data");
            Utils.GetStringFromJSON(customData, "area", ref Area);
            Utils.GetStringFromJSON(customData, "openGroup", ref Privacy);
            Utils.GetIntFromJSON(customData, "numWins", ref NumWins);
            Utils.GetIntFromJSON(customData, "level", ref Level);
        }
    }
}
