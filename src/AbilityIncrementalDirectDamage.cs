/*
 * Fires a separate damage effect at the opponent on each qualifying hit instead of storing damage
 * up. GetEffectIndex compares each hit within the tap limit with the expected quality for that
 * tap, and a non-negative result selects both the effect tier and its damage. Every tap, hit or
 * miss, spends one meter light, and the first hit after the limit deactivates the ability.
 */
using UnityEngine;

/**
 * This ability creates an incremental damage effect, where each additional note
 * increases the total damage that the player will receive. Each hit quality is 
 * associated with an attack power, and this will be fired at the player once the 
 * required notes have been hit.
 */
public class AbilityIncrementalDirectDamage : Ability
{
	[SerializeField]
	float[] m_damagePerLevel;		// How much damage to add for the player's hit quality.


	override public void Activate(bool active)
	{
		base.Activate(active);

		if (m_active == true && m_numAbilityNotesToSpawn > 0)
		{
			TriggerAbilityAnimation();
		}
	}

	protected override void OnPlayerHitNote(object obj)
	{
		MessagePayload.HitAccuracy message = (MessagePayload.HitAccuracy)obj;

		if (m_active == true && message.PlayerIndex == PlayerIndex)
		{
			if (m_playerTapCount < m_hitQualityValues.Length)
			{
				// Player has a chance of hitting, they didn't miss
				if (message.Quality != GameData.HitQuality.Miss)
				{
					int effectIndex = GetEffectIndex(message.Quality, m_hitQualities[m_playerTapCount]);

					if (effectIndex >= 0)
					{
						int targetPlayer = 1 - PlayerIndex;
						// The same index selects the effect and the damage entry, so
						// m_damagePerLevel must cover every index GetEffectIndex can return.
						TriggerCharacterEffect(targetPlayer, targetPlayer, effectIndex, m_damagePerLevel[effectIndex]);
						// Use a new effect for the next time the ability gets used
						m_instantiatedEffect = null;
					}
				}

				// Use the success/fail states
				Meter.UseSingleLight(message.Quality);

				m_playerTapCount++;
			}
			else
			{
				// The player has reached the hit quality limit of the ability
				Activate(false);
			}
		}
	}
}
