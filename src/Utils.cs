using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers shared across the game's scripts.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Plays a clip on a source of its own, which is destroyed when the clip ends (a looping clip plays
    /// until its source is destroyed).
    /// </summary>
    public static AudioSource Play2DSound(AudioClip clip, bool loop = false)
    {
        if (clip == null)
        {
            return null;
        }
        GameObject go = new GameObject("2DSound_" + clip.name);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.Play();
        if (!loop)
        {
            Object.Destroy(go, clip.length);
        }
        return source;
    }

    /// <summary>Plays a clip at no volume, which readies it so that its first real play starts at once.</summary>
    public static AudioSource Play2DSoundSilent(AudioClip clip)
    {
        AudioSource source = Play2DSound(clip);
        if (source != null)
        {
            source.volume = 0f;
        }
        return source;
    }

    public static void SafeSetActive(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }

    /// <summary>Starts the transitions of this type under go that wait to be triggered by code.</summary>
    public static void TriggerNonAutoTransitions(GameObject go, Transition.Type type)
    {
        foreach (Transition transition in go.GetComponentsInChildren<Transition>())
        {
            if (transition.Action == type && !transition.Automatic)
            {
                transition.Trigger();
            }
        }
    }

    /// <summary>Parks the transitions of this type under go at their start pose.</summary>
    public static void MoveTransitionsToStartPoint(GameObject go, Transition.Type type)
    {
        foreach (Transition transition in go.GetComponentsInChildren<Transition>())
        {
            if (transition.Action == type)
            {
                transition.MoveToStart();
            }
        }
    }

    /// <summary>Sets value from the key's string, if the JSON holds one.</summary>
    public static void GetStringFromJSON(JSONObject json, string key, ref string value)
    {
        JSONObject field = json.GetField(key);
        if (field != null && field.type == JSONObject.Type.STRING)
        {
            value = field.str;
        }
    }

    /// <summary>Sets value from the key's number (or numeric string), if the JSON holds one.</summary>
    public static void GetIntFromJSON(JSONObject json, string key, ref int value)
    {
        value = JsonIdleHelper.IntFromObject(json.GetField(key), value);
    }

    /// <summary>The AssetID serialised under the key, or AssetID.Invalid.</summary>
    public static AssetID GetAssetIDFromJSON(JSONObject json, string key)
    {
        string serialised = null;
        GetStringFromJSON(json, key, ref serialised);
        if (serialised == null)
        {
            return AssetID.Invalid;
        }
        AssetID id = new AssetID();
        id.Deserialise(serialised);
        return id;
    }

    /// <summary>A track's variant for each difficulty: a easy, b medium, c hard.</summary>
    public static AssetID.Version ConvertDifficultyToAssetVariant(GameData.DifficultyLevel difficulty)
    {
        return AssetID.Version.a + (int)difficulty;
    }

    public static GameData.DifficultyLevel ConvertAssetVariantToDifficulty(AssetID.Version variant)
    {
        int difficulty = Mathf.Clamp(variant - AssetID.Version.a, 0, (int)GameData.DifficultyLevel.hard);
        return (GameData.DifficultyLevel)difficulty;
    }

    /// <summary>
    /// Picks one of the player's unlocked tracks, and one of its difficulties that the player may play
    /// (easy always, the others once unlocked), into GameData.
    /// </summary>
    public static void GenerateRandomTrack()
    {
        List<AssetID> tracks = PlayerProgression.GetUnlockedItems(ContentManager.Type.Track);
        if (tracks.Count == 0)
        {
            return;
        }
        AssetID track = tracks[Random.Range(0, tracks.Count)];
        List<GameData.DifficultyLevel> difficulties = new List<GameData.DifficultyLevel>();
        for (GameData.DifficultyLevel d = GameData.DifficultyLevel.easy; d <= GameData.DifficultyLevel.hard; d++)
        {
            if (d == GameData.DifficultyLevel.easy || PlayerProgression.IsItemUnlocked(new AssetID(track.ID, ConvertDifficultyToAssetVariant(d))))
            {
                difficulties.Add(d);
            }
        }
        GameData.Instance.CurrentTrack = new AssetID(track.ID);
        GameData.Instance.Difficulty = difficulties[Random.Range(0, difficulties.Count)];
    }
}
