/*
 * Moves a pooled bomb along an arc from StartPosition to EndPosition, driven by a normalised time
 * that Update advances by Speed each frame. Once that time passes m_showTextPoint, the bomb pulses
 * its own scale once. Past m_panicPoint it pulses the glow image repeatedly and swaps the normal
 * text for the panic text. Explode and Fizzle spawn an effect at the bomb's position before
 * returning it to ObjectPool, and DestroySilent only returns it. DamageOpponent shifts Bar by the
 * computed damage.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Bomb : MonoBehaviour
{
	public float PathHeight;
	public float Speed;
	public Vector3 StartPosition;
	public Vector3 EndPosition;
	public BattleBar Bar;
	public float Damage;
	public float Direction;
	public int ID;
	public bool ShowText;
	public int EffectIndex;

	[SerializeField]
	Image m_glowImage;
	[SerializeField]
	GameObject m_explosionPrefab;
	[SerializeField]
	GameObject m_fizzlePrefab;
	[SerializeField]
	TextMeshProUGUI[] m_tapTexts;
	[SerializeField]
	GameObject m_normalTextRoot;
	[SerializeField]
	GameObject m_panicTextRoot;
	[SerializeField]
	float m_showTextPoint;
	[SerializeField]
	float m_panicPoint;
	[SerializeField]
	float m_pulseSpeed;
	[SerializeField]
	float m_pulseScale;

	bool m_pulseTriggered;
	float m_glowScale;
	float m_time;

	public void SetGlowScale(float scale)
	{
		m_glowImage.transform.localScale = new Vector3(scale, scale, scale);
		m_glowScale = scale;
	}

	public float NormalisedTime
	{
		get { return m_time; }
		set { m_time = value; }
	}

	/// <summary>
	/// Resets the time, text roots, pulse flag and tap labels so a reused pooled instance starts
	/// fresh.
	/// </summary>
	private void OnEnable()
	{
		m_time = 0;
		m_normalTextRoot.SetActive(false);
		m_panicTextRoot.SetActive(false);
		m_pulseTriggered = false;

		for (int i = 0; i < m_tapTexts.Length; i++)
		{
			m_tapTexts[i].text = "TAP";
		}
	}

	void Update()
    {
		// Clamping holds the time in 0..1, so the bomb rests at EndPosition once it arrives.
		m_time += Time.deltaTime * Speed;
		m_time = Mathf.Clamp01(m_time);

		Vector3 position = Vector3.Lerp(StartPosition, EndPosition, m_time);
		// Sine of t·π is 0 at both ends and 1 at t = 0.5; for example, t = 0.25 lifts the bomb
		// about 0.71·PathHeight above the straight line.
		float height = PathHeight * Mathf.Sin(m_time * Mathf.PI);
		position.y += height;
		transform.position = position;

		// Text appears only from the halfway point, and only when ShowText is set.
		bool showText = (m_time >= 0.5f) && ShowText;

		float pulseTime = m_time - m_showTextPoint;
		if (pulseTime > 0)
		{
			pulseTime *= m_pulseSpeed;

			float scale = 0;
			// After pulseTime passes π the sine has completed one half cycle, so the flag keeps
			// the scale at one from then on.
			if (!m_pulseTriggered)
			{
				scale = m_pulseScale * Mathf.Abs(Mathf.Sin(pulseTime));
			}
			Vector3 pulseScale = Vector3.one + new Vector3(scale, scale, scale);
			transform.localScale = pulseScale;

			if (pulseTime > Mathf.PI)
			{
				m_pulseTriggered = true;
			}

			if (m_time > m_panicPoint)
			{
				// The panic pulse takes its phase from m_panicPoint and repeats every
				// π/m_pulseSpeed of normalised time, multiplied by the value last given to
				// SetGlowScale.
				float newPulseTime = m_time - m_panicPoint;
				newPulseTime *= m_pulseSpeed;
				scale = m_pulseScale * Mathf.Abs(Mathf.Sin(newPulseTime));
				Vector3 newPulseScale = Vector3.one + new Vector3(scale, scale, scale);

				m_glowImage.transform.localScale = newPulseScale * m_glowScale;
				m_normalTextRoot.SetActive(false);
				m_panicTextRoot.SetActive(showText);
			}
			else
			{
				m_normalTextRoot.SetActive(showText);
				m_panicTextRoot.SetActive(false);
			}
		}
	}

	public void Explode()
	{
		GameObject effect = ObjectPool.Create(m_explosionPrefab);
		effect.transform.position = transform.position;

		ObjectPool.Remove(gameObject);
	}

	public void Fizzle()
	{
		GameObject effect = ObjectPool.Create(m_fizzlePrefab);
		effect.transform.position = transform.position;

		ObjectPool.Remove(gameObject);
	}

	public void DestroySilent()
	{
		ObjectPool.Remove(gameObject);
	}

	public void DamageOpponent()
	{
		// The sign of Direction decides which way the bar moves.
		Bar.NormalisedPosition += CalculateDamage();
	}

	public float CalculateDamage()
	{
		return Direction * GameConfig.Instance.DamageMultiplier * Damage;
	}
}
