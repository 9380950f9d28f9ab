/*
 * Turns each hit during an active use into armour that soaks up incoming damage and shows as a
 * force field. OnPlayerHitNote adds armour per tap from the tap quality, the stored light value
 * and m_maxArmour. OnAnimDamageApplied, OnBattleBarPositionChanged and ModulatePendingDamage all
 * draw on the same m_totalArmourAmount. Update creates the field on the first armoured frame,
 * keeps its Strength at armour divided by the maximum, and ends the use once the meter is empty
 * and the armour is gone.
 */
using UnityEngine;

public class AbilityArmour : Ability
{
    [SerializeField]
    private float[] m_tapModifiers;
    [SerializeField]
    private float m_maxArmour;
    [SerializeField]
    private AudioClip m_forceFieldDestroyedSFX;
    [SerializeField]
    private AudioSource m_forceFieldPulseAudio;
    [SerializeField]
    private AudioSource m_forceFieldDiminishingAudio;

    private float m_totalArmourAmount;
    private bool m_armourActive;

    private ForceField m_forceField;

    /// <summary>
    /// This reset runs after the base call in both directions, so a fresh activation also throws
    /// away leftover armour and its field; the destroyed sound plays only if the field still had
    /// strength.
    /// </summary>
    public override void Activate(bool active)
    {
        base.Activate(active);

        m_totalArmourAmount = 0.0f;
        m_armourActive = false;
        if (m_forceField != null)
        {
            if (m_forceField.Strength > 0.0f)
            {
                Utils.Play2DSound(m_forceFieldDestroyedSFX);
            }
            Logger.Log(LogChannel.Abilities, "Triggering forcefield destruct");
            m_forceField.Destruct();
            m_forceField = null;
            m_forceFieldPulseAudio.Stop();
        }
    }

    protected override void OnPlayerHitNote(object obj)
    {
        MessagePayload.HitAccuracy accuracy = (MessagePayload.HitAccuracy)obj;
        if (m_active && accuracy.PlayerIndex == PlayerIndex && m_playerTapCount < m_hitQualityValues.Length)
        {
            if (accuracy.Quality != GameData.HitQuality.Miss)
            {
                // A tap modifier of 1, a light value of 1, TotalNumLights of 4 and m_maxArmour of
                // 0.2 add 0.05 armour. A miss adds nothing but still uses up a tap and a light.
                float armourAmount = m_tapModifiers[(int)accuracy.Quality] * m_hitQualityValues[m_playerTapCount];
                armourAmount /= Meter.TotalNumLights;
                armourAmount *= m_maxArmour;
                m_totalArmourAmount += armourAmount;
                m_armourActive = true;

                if (!m_forceFieldPulseAudio.isPlaying)
                {
                    m_forceFieldPulseAudio.Play();
                }
            }
            m_playerTapCount++;

            Meter.UseSingleLight(accuracy.Quality);
        }
    }

    protected override void OnAnimDamageApplied()
    {
        if ((m_armourActive) && Players[PlayerIndex].AnimDamage > 0.0f)
        {
            // Armour soaks the animation damage and any excess passes through: 0.05 armour against
            // 0.08 damage leaves 0.03 damage and no armour.
            m_totalArmourAmount -= Players[PlayerIndex].AnimDamage;
            float damage = Players[PlayerIndex].AnimDamage;
            if (m_totalArmourAmount > 0.0f)
            {
                Players[PlayerIndex].AnimDamage = 0.0f;
                if (!m_forceFieldDiminishingAudio.isPlaying)
                {
                    m_forceFieldDiminishingAudio.Play();
                }
            }
            else
            {
                Players[PlayerIndex].AnimDamage = Mathf.Abs(m_totalArmourAmount);
                m_totalArmourAmount = 0.0f;
                Utils.Play2DSound(m_forceFieldDestroyedSFX);
            }

            Logger.Log(LogChannel.Abilities, string.Format("Armour absorbed {0} animation damage, remaining: {1}", damage, m_totalArmourAmount));
        }
    }

    private void Update()
    {
        if (m_armourActive)
        {
            if (m_forceField == null)
            {
                TriggerHitZoneEffect(PlayerIndex, 0);
                TriggerAbilityAnimation();

                m_forceField = m_instantiatedHitZoneEffect.GetComponent<ForceField>();
                // Clearing the tracked hit-zone effect makes m_forceField the only owner of the
                // field, so RemoveHitZoneEffect leaves it alone and Activate ends it with
                // Destruct.
                m_instantiatedHitZoneEffect = null;
            }

            if (m_forceField != null)
            {
                // For example, 0.1 armour with a 0.2 maximum shows half strength.
                m_forceField.Strength = m_totalArmourAmount / m_maxArmour;
            }

            if ((Meter.NumLitLights() == 0) && m_totalArmourAmount <= 0.0f)
            {
                Activate(false);
            }
        }
    }

    protected override void OnBattleBarPositionChanged(float delta)
    {
        if (m_armourActive)
        {
            // A negative delta harms player 0 and a positive one harms player 1, matching
            // ApplyDamage; moves toward the opponent are ignored.
            if ((PlayerIndex == 0 && delta < 0.0f) || (PlayerIndex == 1 && delta > 0.0f))
            {
                float damage = Mathf.Abs(delta);
                // When the armour exceeds the hit, the whole move is undone; otherwise only the
                // armour's worth is given back. With 0.03 armour against a -0.05 move for player
                // 0, 0.03 is restored and the net move is -0.02.
                if (m_totalArmourAmount - damage > 0.0f)
                {
                    BattleBar.NormalisedPosition -= delta;
                    m_totalArmourAmount -= damage;
                }
                else
                {
                    if (PlayerIndex == 0)
                    {
                        BattleBar.NormalisedPosition += m_totalArmourAmount;
                    }
                    else
                    {
                        BattleBar.NormalisedPosition -= m_totalArmourAmount;
                    }
                    m_totalArmourAmount = 0.0f;
                }

                Logger.Log(string.Format("Armour absorbed {0} battle bar damage, remaining: {1}", delta, m_totalArmourAmount));
            }
        }
    }

    /// <summary>
    /// Reports how much pending damage gets past the armour: 0.1 against 0.04 armour gives 0.06,
    /// and armour of 0.1 or more gives 0.
    /// </summary>
    public override float ModulatePendingDamage(float damage)
    {
        return Mathf.Clamp(damage - m_totalArmourAmount, 0.0f, damage);
    }
}
