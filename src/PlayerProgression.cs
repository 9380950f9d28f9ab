/*
 * Keeps the player's progression in static state that other code reads and writes directly. The
 * one instance, made from a prefab, supplies a new player's starting gold, selections and unlocks,
 * and saves all of it to PlayerPrefs as JSON each time Message.SaveDataChanged is sent. Load must
 * come after that instance's Awake for the starting values to apply, since StartNewPlayer reads
 * them through s_instance. Deserialise first resets to a new player and reads each int with the
 * starting value as its default, while the unlock counts and recent list are replaced by the saved
 * ones. Unlocks are counts per AssetID, with a separate list of items unlocked but not yet seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The player's progression: gold, level, name, selections and unlocked items. It is static; the
/// progression prefab that Game instantiates carries what a new player starts with, and saves the
/// progression to PlayerPrefs whenever Message.SaveDataChanged is sent.
/// </summary>
public class PlayerProgression : MonoBehaviour
{
    public enum PlayerDataLoadState
    {
        NotLoaded,
        Loading,
        Loaded
    }

    /// <summary>
    /// The single PlayerPrefs key under which the whole progression is kept as JSON.
    /// </summary>
    private const string k_prefsKey = "PlayerProgression";

    [SerializeField] private int m_startingGold;
    [SerializeField] private AssetID m_startingCharacter = new AssetID();
    [SerializeField] private AssetID m_startingChampion = new AssetID();
    [SerializeField] private AssetID m_startingArena = new AssetID();
    /// <summary>Unlocked for a new player, besides the starting selections.</summary>
    [SerializeField] private AssetID[] m_startingUnlocks = new AssetID[0];

    /// <summary>
    /// Set in Awake; while null, StartNewPlayer leaves gold at 0 with empty selections and no
    /// unlocks.
    /// </summary>
    private static PlayerProgression s_instance;
    /// <summary>
    /// Count per item, keyed with AssetIDComparer: no entry or 0 is locked, above 1 is duplicates.
    /// </summary>
    private static Dictionary<AssetID, int> s_unlockCounts = new Dictionary<AssetID, int>(new AssetIDComparer());
    /// <summary>
    /// Items unlocked by UnlockItem and not yet cleared as seen, kept in unlock order.
    /// </summary>
    private static List<AssetID> s_recentlyUnlocked = new List<AssetID>();
    private static string s_name;
    private static bool s_hasSetName;

    /// <summary>
    /// Loading for the length of Load, Loaded after it.
    /// </summary>
    public static PlayerDataLoadState LoadState { get; private set; }
    public static int Gold { get; set; }
    public static int Level { get; set; }
    public static int NumberOfWins { get; set; }
    /// <summary>Won in online play, lost on an online defeat.</summary>
    public static int NumDiscs { get; set; }
    /// <summary>Setting the name saves the progression.</summary>
    public static string Name
    {
        get { return s_name; }
        set
        {
            // Every assignment saves, even of the same value.
            s_name = value;
            MessageSystem.Send(Message.SaveDataChanged);
        }
    }

    public static bool HasSetName
    {
        get { return s_hasSetName; }
        set
        {
            s_hasSetName = value;
            MessageSystem.Send(Message.SaveDataChanged);
        }
    }

    public static string ProfileID { get; set; }
    public static OnlineSystem.AuthenticationMethod AuthenticationMethod { get; set; }
    public static bool HasPlayedAGame { get; set; }
    public static AssetID SelectedCharacter { get; set; }
    public static AssetID SelectedChampion { get; set; }
    public static AssetID SelectedArena { get; set; }
    public static DateTime LastRegularSummon { get; set; }
    public static DateTime LastUltraSummon { get; set; }

    private void Awake()
    {
        s_instance = this;
        // Undone in OnDestroy; each save message writes the whole progression.
        MessageSystem.Receive(Message.SaveDataChanged, OnSaveDataChanged);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.SaveDataChanged, OnSaveDataChanged);
    }

    private void OnSaveDataChanged(object data)
    {
        Save();
    }

    /// <summary>Reads the saved progression, or starts a new player's.</summary>
    public static void Load()
    {
        LoadState = PlayerDataLoadState.Loading;
        // With no saved string, or an empty one, the player starts fresh.
        string saved = PlayerPrefs.GetString(k_prefsKey, null);
        if (string.IsNullOrEmpty(saved))
        {
            StartNewPlayer();
        }
        else
        {
            Deserialise(new JSONObject(saved));
        }
        LoadState = PlayerDataLoadState.Loaded;
    }

    public static void Save()
    {
        // PlayerPrefs.Save writes to disk at once, not only at quit.
        PlayerPrefs.SetString(k_prefsKey, Serialise().ToString());
        PlayerPrefs.Save();
    }

    private static void StartNewPlayer()
    {
        Gold = 0;
        Level = 1;
        NumberOfWins = 0;
        NumDiscs = 0;
        s_name = "";
        s_hasSetName = false;
        ProfileID = "";
        AuthenticationMethod = OnlineSystem.AuthenticationMethod.Anonymous;
        HasPlayedAGame = false;
        LastRegularSummon = DateTime.MinValue;
        LastUltraSummon = DateTime.MinValue;
        // Clears what an earlier load left before the defaults are set.
        s_unlockCounts.Clear();
        s_recentlyUnlocked.Clear();
        SelectedCharacter = new AssetID();
        SelectedChampion = new AssetID();
        SelectedArena = new AssetID();
        if (s_instance != null)
        {
            Gold = s_instance.m_startingGold;
            SelectedCharacter = new AssetID(s_instance.m_startingCharacter);
            SelectedChampion = new AssetID(s_instance.m_startingChampion);
            SelectedArena = new AssetID(s_instance.m_startingArena);
            foreach (AssetID id in s_instance.m_startingUnlocks)
            {
                s_unlockCounts[id] = 1;
            }
            // The starting selections are unlocked too, so the player owns what is selected.
            foreach (AssetID id in new[] { SelectedCharacter, SelectedChampion, SelectedArena })
            {
                s_unlockCounts[id] = 1;
            }
        }
    }

    /// <summary>The progression as JSON: what PlayerPrefs keeps.</summary>
    public static JSONObject Serialise()
    {
        JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
        json.AddField("Gold", Gold);
        json.AddField("Level", Level);
        json.AddField("NumberOfWins", NumberOfWins);
        json.AddField("NumDiscs", NumDiscs);
        json.AddField("Name", Name);
        json.AddField("HasSetName", HasSetName);
        json.AddField("ProfileID", ProfileID);
        json.AddField("AuthenticationMethod", (int)AuthenticationMethod);
        json.AddField("HasPlayedAGame", HasPlayedAGame);
        json.AddField("SelectedCharacter", SelectedCharacter.Serialise());
        json.AddField("SelectedChampion", SelectedChampion.Serialise());
        json.AddField("SelectedArena", SelectedArena.Serialise());
        // The round-trip format keeps the date kind, which ReadDate reads back with RoundtripKind.
        json.AddField("LastRegularSummon", LastRegularSummon.ToString("o", CultureInfo.InvariantCulture));
        json.AddField("LastUltraSummon", LastUltraSummon.ToString("o", CultureInfo.InvariantCulture));
        JSONObject unlocks = new JSONObject(JSONObject.Type.OBJECT);
        foreach (KeyValuePair<AssetID, int> unlock in s_unlockCounts)
        {
            // Each unlock is a field named by the serialised id, holding its count.
            unlocks.AddField(unlock.Key.Serialise(), unlock.Value);
        }
        json.AddField("Unlocks", unlocks);
        JSONObject recent = new JSONObject(JSONObject.Type.ARRAY);
        foreach (AssetID id in s_recentlyUnlocked)
        {
            recent.Add(JSONObject.StringObject(id.Serialise()));
        }
        json.AddField("RecentlyUnlocked", recent);
        return json;
    }

    public static void Deserialise(JSONObject json)
    {
        // Resetting first gives every value a starting default before the saved fields are read.
        StartNewPlayer();
        int value = Gold;
        Utils.GetIntFromJSON(json, "Gold", ref value);
        Gold = value;
        value = Level;
        Utils.GetIntFromJSON(json, "Level", ref value);
        Level = value;
        value = NumberOfWins;
        Utils.GetIntFromJSON(json, "NumberOfWins", ref value);
        NumberOfWins = value;
        value = NumDiscs;
        Utils.GetIntFromJSON(json, "NumDiscs", ref value);
        NumDiscs = value;
        string text = "";
        Utils.GetStringFromJSON(json, "Name", ref text);
        // The backing fields are written directly so that loading does not send a save.
        s_name = text;
        text = "";
        Utils.GetStringFromJSON(json, "ProfileID", ref text);
        ProfileID = text;
        value = (int)AuthenticationMethod;
        Utils.GetIntFromJSON(json, "AuthenticationMethod", ref value);
        AuthenticationMethod = (OnlineSystem.AuthenticationMethod)value;
        // A missing flag reads as false.
        s_hasSetName = json.HasField("HasSetName") && json.GetField("HasSetName").b;
        HasPlayedAGame = json.HasField("HasPlayedAGame") && json.GetField("HasPlayedAGame").b;
        SelectedCharacter = Utils.GetAssetIDFromJSON(json, "SelectedCharacter");
        SelectedChampion = Utils.GetAssetIDFromJSON(json, "SelectedChampion");
        SelectedArena = Utils.GetAssetIDFromJSON(json, "SelectedArena");
        LastRegularSummon = ReadDate(json, "LastRegularSummon");
        LastUltraSummon = ReadDate(json, "LastUltraSummon");

        // The saved counts replace the starting unlocks entirely.
        s_unlockCounts.Clear();
        JSONObject unlocks = json.GetField("Unlocks");
        for (int i = 0; unlocks != null && i < unlocks.Count; i++)
        {
            AssetID id = new AssetID();
            id.Deserialise(unlocks.keys[i]);
            // The count is read as a JSON number and truncated to int.
            s_unlockCounts[id] = (int)unlocks[i].n;
        }
        s_recentlyUnlocked.Clear();
        JSONObject recent = json.GetField("RecentlyUnlocked");
        for (int i = 0; recent != null && i < recent.Count; i++)
        {
            AssetID id = new AssetID();
            id.Deserialise(recent[i].str);
            s_recentlyUnlocked.Add(id);
        }
    }

    private static DateTime ReadDate(JSONObject json, string key)
    {
        string text = null;
        Utils.GetStringFromJSON(json, key, ref text);
        DateTime date;
        // A missing or unparseable date gives DateTime.MinValue, as for a new player.
        return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date) ? date : DateTime.MinValue;
    }

    /// <summary>The unlocked items of a type, in the catalogue's order.</summary>
    public static List<AssetID> GetUnlockedItems(ContentManager.Type type)
    {
        List<AssetID> unlocked = new List<AssetID>();
        // Keeps the catalogue's order and skips locked items.
        foreach (AssetID id in ContentManager.Instance.GetAllIDsForType(type))
        {
            if (IsItemUnlocked(id))
            {
                unlocked.Add(id);
            }
        }
        return unlocked;
    }

    public static bool IsItemUnlocked(AssetID id)
    {
        return GetUnlockCount(id) > 0;
    }

    /// <summary>Unlocks an item not yet unlocked, and marks it recently unlocked until it is seen.</summary>
    public static void UnlockItem(AssetID id)
    {
        // An item already owned gets neither a higher count nor a recent mark; counts above 1 are
        // set through SetUnlockCount.
        if (!IsItemUnlocked(id))
        {
            s_unlockCounts[new AssetID(id)] = 1;
            s_recentlyUnlocked.Add(new AssetID(id));
        }
    }

    /// <summary>How many of the item the player has: 0 locked, above 1 duplicates.</summary>
    public static int GetUnlockCount(AssetID id)
    {
        int count;
        return s_unlockCounts.TryGetValue(id, out count) ? count : 0;
    }

    public static void SetUnlockCount(AssetID id, int count)
    {
        // Does not touch the recent list; a count of 0 locks the item again.
        s_unlockCounts[new AssetID(id)] = count;
    }

    public static bool IsItemRecentlyUnlocked(AssetID id)
    {
        return s_recentlyUnlocked.Contains(id);
    }

    public static void ClearRecentlyUnlockedStatus(AssetID id)
    {
        // Removes one entry, the one UnlockItem added.
        s_recentlyUnlocked.Remove(id);
    }
}
