using System;
using UnityEngine;

/// <summary>
/// The game's settings, read from the shipped Resources/Data/GameConfig file (JSON).
/// </summary>
public class GameConfig
{
    private static GameConfig s_instance;

    /// <summary>Seconds from a note's time within which a tap gets each quality, indexed by HitQuality.</summary>
    private float[] m_thresholds;

    public float DamageMultiplier;
    public float HoldNoteGenerationRate;
    /// <summary>Gold a duplicate item is worth, indexed by UnlockableItem.Quality.</summary>
    public int[] DupeValues;
    public int SummonCostRegular;
    public int SummonCostUltra;
    public TimeSpan RegularSummonTimeSpan;
    /// <summary>The player levels at which summons offer a better guaranteed item.</summary>
    public int[] SummonLevels;
    public int MaxGroupMembers;

    public static GameConfig Instance
    {
        get
        {
            if (s_instance == null)
            {
                TextAsset data = Resources.Load<TextAsset>("Data/GameConfig");
                if (data != null)
                {
                    s_instance = new GameConfig(new JSONObject(data.text));
                }
            }
            return s_instance;
        }
    }

    private GameConfig(JSONObject json)
    {
        m_thresholds = FloatArray(json.GetField("HitThresholds"));
        DamageMultiplier = json.GetField("DamageMultiplier").n;
        HoldNoteGenerationRate = json.GetField("HoldNoteGenerationRate").n;
        DupeValues = IntArray(json.GetField("DupeValues"));
        SummonCostRegular = (int)json.GetField("SummonCostRegular").n;
        SummonCostUltra = (int)json.GetField("SummonCostUltra").n;
        RegularSummonTimeSpan = TimeSpan.FromMinutes(json.GetField("RegularSummonMinutes").n);
        SummonLevels = IntArray(json.GetField("SummonLevels"));
        MaxGroupMembers = (int)json.GetField("MaxGroupMembers").n;
    }

    public float GetThreshold(GameData.HitQuality quality)
    {
        return m_thresholds[(int)quality];
    }

    /// <summary>The best quality whose window holds the delta (thresholds shrink as quality rises); else Miss.</summary>
    public GameData.HitQuality GetHitQuality(float absDelta)
    {
        GameData.HitQuality quality = GameData.HitQuality.Miss;
        for (int i = 0; i < m_thresholds.Length; i++)
        {
            if (absDelta <= m_thresholds[i])
            {
                quality = (GameData.HitQuality)i;
            }
        }
        return quality;
    }

    private static float[] FloatArray(JSONObject json)
    {
        float[] values = new float[json.Count];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = json[i].n;
        }
        return values;
    }

    private static int[] IntArray(JSONObject json)
    {
        int[] values = new int[json.Count];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = (int)json[i].n;
        }
        return values;
    }
}
