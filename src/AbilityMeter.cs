using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player's ability meter: each good hit lights a light with the hit's quality until all are lit. An
/// active ability spends the lights, or charges them one by one and clears them when it succeeds or fails.
/// </summary>
public class AbilityMeter : MonoBehaviour
{
    /// <summary>One object per light, shown while it is lit.</summary>
    [SerializeField] private GameObject[] m_lights;
    /// <summary>One object per light, shown while it is charged.</summary>
    [SerializeField] private GameObject[] m_chargedLights;

    private readonly List<GameData.HitQuality> m_litQualities = new List<GameData.HitQuality>();
    private int m_numCharged;

    public int TotalNumLights
    {
        get { return m_lights.Length; }
    }

    public void Reset()
    {
        m_litQualities.Clear();
        m_numCharged = 0;
        Refresh();
    }

    /// <summary>A hit of this quality lights the next light, while any is unlit.</summary>
    public void LightUp(GameData.HitQuality quality)
    {
        if (m_litQualities.Count < TotalNumLights)
        {
            m_litQualities.Add(quality);
            Refresh();
        }
    }

    public int NumLitLights()
    {
        return m_litQualities.Count;
    }

    /// <summary>Each lit light's value: its quality as a fraction of Perfect.</summary>
    public float[] GetLitLightValues()
    {
        float[] values = new float[m_litQualities.Count];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = (float)m_litQualities[i] / (float)GameData.HitQuality.Perfect;
        }
        return values;
    }

    public GameData.HitQuality[] GetLitLightHitQualities()
    {
        return m_litQualities.ToArray();
    }

    /// <summary>A hit on an ability note spends the oldest lit light.</summary>
    public void UseSingleLight(GameData.HitQuality quality)
    {
        if (m_litQualities.Count > 0)
        {
            m_litQualities.RemoveAt(0);
            Refresh();
        }
    }

    /// <summary>A hit on an ability note charges the next lit light.</summary>
    public void ChargeLight(GameData.HitQuality quality)
    {
        if (m_numCharged < m_litQualities.Count)
        {
            m_numCharged++;
            Refresh();
        }
    }

    public int NumChargedLights()
    {
        return m_numCharged;
    }

    public void FailAndClear()
    {
        Logger.Log(LogChannel.Abilities, "Ability meter failed");
        Reset();
    }

    public void SucceedAndClear()
    {
        Logger.Log(LogChannel.Abilities, "Ability meter succeeded");
        Reset();
    }

    private void Refresh()
    {
        for (int i = 0; i < m_lights.Length; i++)
        {
            m_lights[i].SetActive(i < m_litQualities.Count);
            m_chargedLights[i].SetActive(i < m_numCharged);
        }
    }
}
