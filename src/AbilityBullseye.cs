/*
 * Makes each successful hit during an active use repeat as extra note hits, and swaps upcoming
 * notes for prefabs chosen by the lit lights' qualities. Activate fills m_abilityNotesToSpawn,
 * which GetAbilityNote drains from the front. OnPlayerHitNote spends one light per tap and starts
 * GenerateExtraBeats for each hit that is not a miss. Update ends the use, and CancelAnimTrigger
 * then waits for the damage resolver before clearing the animation float.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AbilityBullseye : Ability
{
    [SerializeField]
    private int[] m_numExtraBeats;
    [SerializeField]
    private float m_timeBetweenExtraBeats;
    [SerializeField]
    private GameObject[] m_notePrefabs;

    private bool m_animTriggerSet;

    private List<GameObject> m_abilityNotesToSpawn;

    public override void Activate(bool active)
    {
        base.Activate(active);

        if (m_active)
        {
            // Taps count afresh: a use that only missed is never ended by Update, so it is still active.
            m_playerTapCount = 0;

            GameData.HitQuality[] hitQualities = Meter.GetLitLightHitQualities();

            m_abilityNotesToSpawn = new List<GameObject>();
            // One prefab per lit light, picked by that light's quality, so m_notePrefabs must
            // cover every quality value a light can hold.
            for (int i = 0; i < hitQualities.Length; i++)
            {
                m_abilityNotesToSpawn.Add(m_notePrefabs[(int)hitQualities[i]]);
            }
        }
        else
        {
            // Clearing the flag lets the next use set the animation float and fire the trigger
            // again.
            if (m_animTriggerSet)
            {
                m_animTriggerSet = false;
            }
        }
    }

    protected override void OnPlayerHitNote(object obj)
    {
        MessagePayload.HitAccuracy accuracy = (MessagePayload.HitAccuracy)obj;
        if (m_active && accuracy.PlayerIndex == PlayerIndex && m_playerTapCount < m_hitQualityValues.Length)
        {
            Meter.UseSingleLight(accuracy.Quality);
            m_playerTapCount++;

            if (accuracy.Quality != GameData.HitQuality.Miss)
            {
                StartCoroutine(GenerateExtraBeats(accuracy.Quality));
            }
        }
    }

    private IEnumerator GenerateExtraBeats(GameData.HitQuality quality)
    {
        if (!m_animTriggerSet)
        {
            BeastHandler.SetFloat(PlayerIndex, "X3", 1.0f);
            TriggerAbilityAnimation();
            m_animTriggerSet = true;
        }

        DamageResolver.OverrideAnimations[PlayerIndex] = BeastAnimation.Attack5;
        // Each extra beat is reported with a delta at the edge of the original quality's window,
        // and there are m_numExtraBeats[quality] of them; 3 beats 0.1 s apart land 0.1, 0.2 and
        // 0.3 s after the hit.
        float delta = GetThreshold(quality);
        for (int i = 0; i < m_numExtraBeats[(int)quality]; i++)
        {
            yield return new WaitForSeconds(m_timeBetweenExtraBeats);
            Players[PlayerIndex].OnNoteHit(PlayerIndex, delta);
        }
    }

    private void Update()
    {
        // The opponent's pending damage must reach zero first, so the extra beats' damage has been
        // taken before the use ends.
        if (m_animTriggerSet && (Meter.NumLitLights() == 0) && Players[1 - PlayerIndex].PendingDamage == 0.0f)
        {
            Activate(false);
            StartCoroutine(CancelAnimTrigger());
        }
    }

    private IEnumerator CancelAnimTrigger()
    {
        // Wait until the damage has calculated...
        while (DamageResolver.DamageActive)
        {
            yield return null;
        }

        BeastHandler.SetFloat(PlayerIndex, "X3", 0.0f);
    }

    /// <summary>
    /// Hands out the queued prefabs in order, then falls back to the prefab passed in; this class
    /// ignores the base counter.
    /// </summary>
    public override GameObject GetAbilityNote(GameObject prefab)
    {
        GameObject ret = prefab;

        if ((m_abilityNotesToSpawn != null) && m_abilityNotesToSpawn.Count > 0)
        {
            ret = m_abilityNotesToSpawn.First();
            m_abilityNotesToSpawn.Remove(ret);
        }

        return ret;
    }
}
