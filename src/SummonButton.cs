/*
 * Polls the player's gold and free-summon timer on a fixed interval to show how many regular
 * summons are possible. Start clears the text, shows the unavailable group and launches a looping
 * coroutine, which OnDestroy stops. Each tick counts affordable regular summons, adds one if the
 * free timer has elapsed, and toggles two object groups to match. The ultra-summon count only
 * drives the glow object.
 */
using TMPro;
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class SummonButton : MonoBehaviour 
{
    [SerializeField] TextMeshProUGUI m_summonsAvailableText = null;
    [SerializeField] GameObject[] m_summonsAvailableObjects = null;
    [SerializeField] GameObject[] m_summonsNotAvailableObjects = null;
    [SerializeField] GameObject m_glowObject = null;
    [SerializeField] float m_refreshRate;

    void Start()
    {
        m_summonsAvailableText.text = string.Empty;
        SetObjectsActive(false);

        StartCoroutine(UpdateSummonButton());
    }

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    IEnumerator UpdateSummonButton()
    {
        while (true)
        {
            UpdateFromPlayerData();
            yield return new WaitForSeconds(m_refreshRate);
        }
    }

    void UpdateFromPlayerData()
    {
        // Until the config exists, updates are skipped and the display keeps its previous state.
        if (GameConfig.Instance != null)
        {
            int gold = PlayerProgression.Gold;
            // Integer division floors the count: 250 gold at a cost of 100 gives 2.
            int availableRegular = (gold / GameConfig.Instance.SummonCostRegular);
            TimeSpan timeSinceLastFreeSummon = (UnbiasedTime.Instance.Now() - PlayerProgression.LastRegularSummon);

            // Once the free-summon interval has passed, one more summon is counted, so a player
            // with 0 gold can still see 1.
            if (timeSinceLastFreeSummon >= GameConfig.Instance.RegularSummonTimeSpan)
            {
                availableRegular++;
            }

            int availableUltra = (gold / GameConfig.Instance.SummonCostUltra);

            SetObjectsActive(availableRegular > 0);
            Utils.SafeSetActive(m_glowObject, availableUltra > 0);
            
            if (availableRegular > 0)
            {
                // The localised template's %VAL placeholder is replaced with the count.
                m_summonsAvailableText.text = Localisation.LocString("[[DUPLICATE_AMOUNT]]").Replace("%VAL", availableRegular.ToString());
            }
            else
            {
                m_summonsAvailableText.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// The two groups are always set to opposite states, so only one of them shows at a time.
    /// </summary>
    void SetObjectsActive(bool summonsAvailable)
    {
        for (int i = 0; i < m_summonsAvailableObjects.Length; i++)
        {
            m_summonsAvailableObjects[i].SetActive(summonsAvailable);
        }

        for (int i = 0; i < m_summonsNotAvailableObjects.Length; i++)
        {
            m_summonsNotAvailableObjects[i].SetActive(!summonsAvailable);
        }
    }
}
