/*
 * Gives a player a damage multiplier that grows with each consecutive Perfect hit while the
 * ability is active, and breaks the combo on any other hit quality. Activate(true) works out a
 * fixed per-tap increment. OnPlayerHitNote adds that increment up to a cap, spawns a numbered
 * combo popup, updates both ability texts and fades the character effect in. A non-Perfect hit
 * clears the meter, resets the multiplier and deactivates. A coroutine then clears the texts once
 * the opponent's pending damage has drained.
 */
using UnityEngine;
using System.Collections;

public class AbilityPerfectCombo : Ability
{
	[SerializeField]
	private float m_maxDamageIncrement, m_maxDamageAmount;
	[SerializeField]
	private GameObject m_comboPrefab;
	[SerializeField]
	private AudioClip m_comboSFX;

	
	float m_damagePerTap, m_currentDamage;
	int m_comboLevel;

	public override void Activate(bool active)
	{
		base.Activate(active);
		m_damagePerTap = 0f;
		m_comboLevel = 0;
		m_currentDamage = 0f;
		if (m_active)
		{
			// Spreads the summed hit quality values over every meter light, e.g. values {1, 1,
			// 0.5}, increment 0.1 and 5 lights give 0.25 / 5 = 0.05 per Perfect tap.
			for (int i = 0; i < m_hitQualityValues.Length; ++i)
			{
				m_damagePerTap += m_hitQualityValues[i] * m_maxDamageIncrement;
			}
			m_damagePerTap /= Meter.TotalNumLights;
			if (m_numAbilityNotesToSpawn > 0)
			{
				TriggerAbilityAnimation();
			}			

		}
		else
		{
			m_currentDamage = 0f;
			m_comboLevel = 0;
			SetAbilityText(string.Empty);
			RemoveCharacterEffect();
		}
	}
	
	protected override void OnPlayerReset(object obj)
	{
		base.OnPlayerReset(obj);
		SetAbilityText(string.Empty);
		m_damagePerTap = 0f;
		m_comboLevel = 0;
		m_currentDamage = 0f;
		DamageMultiplier = 1f;
		SetAbilityText(string.Empty);
		SetSecondaryAbilityText(string.Empty);
		RemoveCharacterEffect();
	}

	protected override void OnPlayerHitNote(object obj)
	{
		MessagePayload.HitAccuracy result = (MessagePayload.HitAccuracy)obj;
		if (result.PlayerIndex == PlayerIndex && m_active)
		{
			if (result.Quality == GameData.HitQuality.Perfect)
			{
				// The sound only plays while below the cap, so taps after the combo maxes out are
				// silent.
				if (m_currentDamage < m_maxDamageAmount)
				{
					Utils.Play2DSound(m_comboSFX);
				}
				m_currentDamage += m_damagePerTap;
				// Using the value itself as the minimum leaves only the upper bound, so damage
				// stops at m_maxDamageAmount.
				m_currentDamage =  Mathf.Clamp(m_currentDamage, m_currentDamage, m_maxDamageAmount);
				// With 0.05 per tap, three Perfects give 0.15 and a multiplier of 1.15.
				DamageMultiplier = 1f + m_currentDamage;
				m_comboLevel++;
				GameObject go = ObjectPool.Create(m_comboPrefab);
				go.transform.SetParent(GameplayUI.AbilityText[PlayerIndex].transform, false);
				ComboFloatingText cft = go.GetComponent<ComboFloatingText>();
				cft.SetNumber(m_comboLevel);
				cft.StartDestructCountdown();

				SetAbilityText(Localisation.LocString("[[PERFECT_COMBO]]"));
				
				// Shows the bonus as a truncated percentage, e.g. 0.237 becomes 23.
				SetSecondaryAbilityText(Localisation.LocString("[[ABILITY_DAMAGE_INCREMENT]]").Replace("%VAL", ((int)(m_currentDamage*100f)).ToString()));
				// The character effect is created on the first Perfect only and kept until
				// deactivation removes it.
				if (m_instantiatedEffect == null)
				{
					TriggerCharacterEffect(PlayerIndex, PlayerIndex, 0, 0f);
					m_instantiatedEffect.transform.rotation = Quaternion.identity;
				}
				m_playerTapCount++;
				UpdateEffectAlpha();
				
			}
			else
			{
				Meter.FailAndClear();
				DamageMultiplier = 1f;
				Activate(false);
				StartCoroutine(ClearDamageText());
			}
		}
	}
	
	public override GameObject GetAbilityNote(GameObject prefab)
	{
		return prefab;
	}

	void UpdateEffectAlpha()
	{
		// Opacity tracks progress toward the cap, reaching 1 when damage is maxed.
		float alpha = m_currentDamage / m_maxDamageAmount;
		ParticleSystem[] particles = m_instantiatedEffect.GetComponentsInChildren<ParticleSystem>();
		foreach (ParticleSystem ps in particles)
		{
			ParticleSystem.MainModule psModule = ps.main;
			ParticleSystem.MinMaxGradient minMax = psModule.startColor;
			Color psColour = minMax.color;
			psColour.a = alpha;
			minMax.color = psColour;
			psModule.startColor = minMax;
		}
	}
	
	IEnumerator ClearDamageText()
	{
		// Waits frame by frame while the opponent (index 1 - PlayerIndex) still has pending
		// damage, so the text stays up until that damage is applied.
		while(Players[1-PlayerIndex].PendingDamage>0f)
		{
			yield return null;
		}
		SetAbilityText(string.Empty);
		SetSecondaryAbilityText(string.Empty);
	}
}
