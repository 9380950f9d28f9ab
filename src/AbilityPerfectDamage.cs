/*
 * Adds to the damage multiplier for each non-Miss hit during activation, one step per tap. Each
 * step is weighted by the hit's quality modifier and by the quality value for that tap position.
 * Counting stops after m_hitQualityValues.Length taps. Every counted tap, Misses included, uses
 * one meter light, and Update deactivates the ability once no lights remain.
 */
using UnityEngine;

public class AbilityPerfectDamage : Ability {

	[SerializeField, Tooltip("How much the hit quality influences the effect")]
	private float[] m_tapModifiers;
	
	[SerializeField]
	private float m_percentIncreasePerBlock;

	[SerializeField]
	private AudioClip m_sfx;
	private bool m_sfxTriggered;

	public override void Activate(bool active)
	{
		base.Activate (active);
		m_sfxTriggered = false;
	}
	
	protected override void Initialise ()
	{
		base.Initialise ();
	}
	
	protected override void OnPlayerReset(object obj)
	{
		base.OnPlayerReset (obj);
		DamageMultiplier = 1f;
		SetAbilityText(string.Empty);
		SetSecondaryAbilityText(string.Empty);
	}
	
	protected override void OnPlayerHitNote (object obj)
	{
		MessagePayload.HitAccuracy result = (MessagePayload.HitAccuracy)obj;
		if (result.PlayerIndex == PlayerIndex && m_active && m_playerTapCount < m_hitQualityValues.Length)
		{
			if (result.Quality != GameData.HitQuality.Miss)
			{
				// E.g. modifier 1.0, tap value 2 and 5 percent per block give 10, so the
				// multiplier rises by 0.1 and the text shows 10.
				float damageIncrease = m_tapModifiers[(int)result.Quality] * m_hitQualityValues[m_playerTapCount] * m_percentIncreasePerBlock;
				DamageMultiplier += damageIncrease / 100f;
				// The display rounds up, so a 9.2 percent bonus reads as 10.
				float displayValue = DamageMultiplier -1f;
				displayValue *= 100f;
				SetSecondaryAbilityText(Localisation.LocString("[[ABILITY_DAMAGE_INCREMENT]]").Replace("%VAL", Mathf.CeilToInt(displayValue).ToString()));
				TriggerAbilityAnimation();
				// Activate resets the flag, so the sound plays once per activation.
				if (!m_sfxTriggered)
				{
					Utils.Play2DSound(m_sfx);
					m_sfxTriggered = true;
				}
				
			}
			m_playerTapCount++;
			Meter.UseSingleLight(result.Quality);
		}
	}
	
	void Update()
	{
		if (Meter.NumLitLights() == 0 && m_active)
		{
			Activate(false);
		}
	}
}
