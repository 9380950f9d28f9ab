/*
 * Builds up damage from consecutive non-miss ability hits and releases it on the opponent in one
 * effect once every lit meter light is charged. Activate resets the running total and tap count
 * and recomputes the ceiling a perfect run would reach. OnPlayerHitNote adds to the total and
 * charges one light per hit, and any miss clears the meter and deactivates. Update polls the meter
 * each frame and, once it is full, picks an effect tier from the ratio of earned to maximum
 * damage, fires it at the other player and deactivates.
 */
using UnityEngine;

/**
 * This ability charges a buffer of damage that will be applied 
 * to the opponent when it reaches capacity. The player hits notes,
 * building up a buffer. Once the buffer is full, the opponent
 * will receive the damaged has charged.
 */
public class AbilityChargedDirectDamage : Ability
{
	/// <summary>
	/// Indexed by the HitQuality value cast to int, so it needs an entry for every quality up to
	/// Perfect.
	/// </summary>
	[SerializeField]
	float[] m_damagePerLevel;		// How much damage to add for the player's hit quality.
	[SerializeField]
	float[] m_blockValues;			// Damage stored in each charged light

	float m_damageTotal;			// Total damage
	float m_maxPossibleDamage;		// Max possible damage if the player had perfect accuracy on all blocks


	override public void Activate(bool active)
	{
		base.Activate(active);

		m_damageTotal = 0;
		m_playerTapCount = 0;
		m_maxPossibleDamage = 0;

		for (int i = 0; i < m_blockValues.Length; i++)
		{
			// The ceiling assumes Perfect on every block and leaves out m_hitQualityValues, which
			// the hit path multiplies in. With a Perfect factor of 2 and blocks {1, 3}, the
			// ceiling is 8.
			m_maxPossibleDamage += m_damagePerLevel[(int)GameData.HitQuality.Perfect] * m_blockValues[i];
		}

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
				// Player has hit 
				if (message.Quality != GameData.HitQuality.Miss)
				{
					// m_blockValues is indexed by tap count, so it needs at least as many entries
					// as m_hitQualityValues allows taps.
					float value = m_damagePerLevel[(int)message.Quality] * m_blockValues[m_playerTapCount] * m_hitQualityValues[m_playerTapCount];
					m_playerTapCount++;

					// Increase the damage
					m_damageTotal += value;

					Meter.ChargeLight(message.Quality);
				}
				else
				{
					// The player hit a miss. The ability has failed
					Meter.FailAndClear();

					// Deactivate the ability
					Activate(false);
					Logger.Log("Charged direct damage ability failed!");
				}
			}
		}
	}

	void Update()
	{
		if (m_active == true)
		{
			if (Meter.NumLitLights() > 0 && Meter.NumChargedLights() == Meter.NumLitLights())
			{
				// For a total of 6 against a ceiling of 8 with 5 effects, this gives 0.75 * 4 = 3,
				// and the int cast below selects tier 3.
				float efficiency = m_damageTotal / m_maxPossibleDamage;
				efficiency *= VFXContainer.Effects.Length - 1;

				int targetPlayer = 1 - PlayerIndex;
				TriggerCharacterEffect(targetPlayer, targetPlayer, (int)efficiency, m_damageTotal);
				// Use a new effect for the next time the ability gets used
				m_instantiatedEffect = null;

				TriggerAbilityAnimation();

				// The meter has received enough charged notes to activate the ability
				Meter.SucceedAndClear();

				// Deactivate the ability
				Activate(false);
			}
		}
	}
}
