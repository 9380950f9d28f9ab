/*
 * Cuts the damage the owning player takes in proportion to how well the ability notes are hit, and
 * fades that player's beast toward invisibility by the same amount. Each non-miss hit adds a share
 * to m_summedEffectAmount. That sum is both the invisibility target and the fraction of opponent
 * damage that the battle-bar, anim-damage and pending-damage hooks cancel. A hit that adds effect
 * restarts a countdown, and when the countdown runs out Update deactivates, which zeroes the
 * target so the beast fades back. Update eases the shown invisibility toward the target every
 * frame, even while inactive.
 */
using UnityEngine;

/**
 * This ability rewards the player for hitting notes more accurately. For each hit (out of the target hit quality score)
 * the batter becomes invisible, and the opponent loses less damage from the battle bar. The less hit qualities received,
 * the more invisible the player gets.
 */

public class AbilityInvisible : Ability
{
	[SerializeField]
	[Tooltip("How much the hit quality influences the effect")]
	float[] m_tapModifiers;
	[SerializeField]
	[Tooltip("How long the effect lasts once all the notes have been hit")]
	float m_effectLength;
	[Tooltip("How quickly the effect fades in and out")]
	[SerializeField]
	float m_effectInterpolationSpeed;

	// Audio
	[SerializeField]
	AudioClip m_visibleSFX;
	[SerializeField]
	AudioClip m_invisibleSFX;

	float m_summedEffectAmount;		// How much effect has been created by each hit
	float m_timer;					// Counts down how long the ability effect lasts for
	bool m_effectActive;			// Ability is in its post hit "active" state
	/// <summary>
	/// The eased value pushed to the beast each frame, while m_targetInvisibility is where it is
	/// heading.
	/// </summary>
	float m_currentInvisibility;
	float m_targetInvisibility;


	override public void Activate(bool active)
	{
		base.Activate(active);

		// The ability has been stopped
		if (m_active == false)
		{
			// The visible sound plays only if a hit had started the effect, so stopping an ability
			// that was never hit is silent.
			if (m_effectActive == true)
			{
				// Play the SFX
				Utils.Play2DSound(m_visibleSFX, false);
			}

			m_targetInvisibility = 0;
			m_summedEffectAmount = 0;
			m_effectActive = false;
		}
	}

	protected override void Initialise()
	{
		base.Initialise();

		m_currentInvisibility = 0;
		m_targetInvisibility = 0;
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
					float effect = m_tapModifiers[(int)message.Quality] * m_hitQualityValues[m_playerTapCount];
					// With a modifier of 0.8, a quality value of 1 and 4 lights, each hit adds
					// 0.2, and four such hits sum to 0.8, so 80% of incoming damage is cancelled.
					effect /= Meter.TotalNumLights;

					m_summedEffectAmount += effect;
					m_targetInvisibility = m_summedEffectAmount;

					// Reset the timer if some effect has been added or the effect is already active
					if (m_summedEffectAmount > 0)
					{
						// Play the SFX if this is the first hit
						if (m_effectActive == false)
						{
							Utils.Play2DSound(m_invisibleSFX, false);
						}

						m_timer = m_effectLength;
						m_effectActive = true;

						// Trigger a new animation if the the effect is being started
						TriggerAbilityAnimation();
					}

					Logger.Log("Invisible effect now at level " + m_summedEffectAmount.ToString());
				}

				Meter.UseSingleLight(message.Quality);

				m_playerTapCount++;
			}
		}
	}

	void Update()
	{
		if (m_effectActive == true)
		{
			m_timer -= Time.deltaTime;

			if (m_timer <= 0)
			{
				// Time has expired, the effect stops
				Activate(false);
			}
		}

		// Update the invisible amount
		m_currentInvisibility = Mathf.Lerp(m_currentInvisibility, m_targetInvisibility, Time.deltaTime * m_effectInterpolationSpeed);
		// Update the beast material properties
		var beast = BeastHandler.GetBeast(PlayerIndex);

		if (beast != null)
		{
			// Attach the invisibility controller if not already there
			InvisibleController invisibleController = beast.GetComponent<InvisibleController>();

			// On the frame the controller is added, no amount is assigned; the amount is set from
			// the next frame on.
			if (invisibleController == null)
			{
				invisibleController = beast.AddComponent<InvisibleController>();
			}
			else
			{
				invisibleController.InvisibleAmount = m_currentInvisibility;
			}
		}
	}

	protected override void OnAnimDamageChanged(float delta)
	{
		if (m_effectActive == true && delta > 0)
		{
			// Player is receiving damage from the opponent, modulate the normalised amt to the amount of the effect from the ability
			float damageDiff = delta * m_summedEffectAmount;
			// Removes a share of each increase. A delta of 0.1 with a sum of 0.25 takes back
			// 0.025.
			Players[PlayerIndex].AnimDamage -= damageDiff;
		}
	}

	protected override void OnBattleBarPositionChanged(float delta)
	{
		if (m_effectActive == true)
		{
			// Check the damage is being dealt from the opponent
			if ((PlayerIndex == 0 && delta < 0) || (PlayerIndex == 1 && delta > 0))
			{
				float deltaDiff = Mathf.Abs(delta);
				Logger.Log(string.Format("Invisible ability removed {0} of {1} damage", deltaDiff - (deltaDiff * m_summedEffectAmount), deltaDiff));

				// For player 0, a delta of -0.2 with a sum of 0.25 adds back 0.05, leaving a net
				// loss of 0.15.
				deltaDiff = deltaDiff * m_summedEffectAmount;

				// Update the battle bar position by re-adding some of the damage
				if (PlayerIndex == 0)
				{
					BattleBar.NormalisedPosition += deltaDiff;
				}
				else
				{
					BattleBar.NormalisedPosition -= deltaDiff;
				}
			}
		}
	}

	public override float ModulatePendingDamage(float damage)
	{
		if (m_effectActive == true)
		{
			Logger.Log(LogChannel.Abilities, "Modulated damage of " + damage + " to " + (damage - (damage * m_summedEffectAmount)) + " for end game calculation");
			// Uses the same reduction as the battle bar, so the end-game total matches what the
			// bar showed.
			return damage - (m_summedEffectAmount * damage);
		}
	
		return damage;
	}
}
