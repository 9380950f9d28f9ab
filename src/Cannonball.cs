/*
 * Flies a pooled cannonball along a sine arc from StartPosition to EndPosition as Update advances
 * a normalised time by Speed each frame. Explode spawns an effect at its position and returns it
 * to ObjectPool. DamageOpponent shifts Bar by Direction times the configured multiplier times
 * Damage.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cannonball : MonoBehaviour
{
	public float PathHeight;
	public float Speed;
	public Vector3 StartPosition;
	public Vector3 EndPosition;
	public BattleBar Bar;
	public float Damage;
	public float Direction;

	[SerializeField]
	GameObject m_explosionPrefab;

	float m_time;

	public float NormalisedTime
	{
		get { return m_time; }
		set { m_time = value; }
	}

	private void OnEnable()
	{
		// Resets the flight time so a reused pooled instance starts again from StartPosition.
		m_time = 0;
	}

	void Update()
    {
		m_time += Time.deltaTime * Speed;
		m_time = Mathf.Clamp01(m_time);

		Vector3 position = Vector3.Lerp(StartPosition, EndPosition, m_time);
		float height = PathHeight * Mathf.Sin(m_time * Mathf.PI);
		position.y += height;
		transform.position = position;
	}

	public void Explode()
	{
		GameObject effect = ObjectPool.Create(m_explosionPrefab);
		effect.transform.position = transform.position;

		ObjectPool.Remove(gameObject);
	}

	public void DamageOpponent()
	{
		Bar.NormalisedPosition += CalculateDamage();
	}

	public float CalculateDamage()
	{
		return Direction * GameConfig.Instance.DamageMultiplier * Damage;
	}
}
