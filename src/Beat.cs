/*
 * Moves a pooled beat along x at Speed from StartTransform toward TargetTransform, which the
 * spawner sets after pooling. The beat goes back to the pool once it passes the target's x or when
 * players reset. As it travels, its solid images fade out while its energy images fade in.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Beat : MonoBehaviour
{
	public Transform StartTransform;
	public Transform TargetTransform;
	public float Speed;

	[SerializeField]
	private GameObject m_solid;
	[SerializeField]
	private GameObject m_energy;

	[SerializeField]
	private float m_solidRange;
	[SerializeField]
	private float m_energyRange;

	private Image[] m_solidImages;
	private Image[] m_energyImages;

	private void OnEnable()
    {
		// Image lists are rebuilt on every enable, so a beat taken back out of the pool works with
		// its current children.
		m_solidImages = m_solid.GetComponentsInChildren<Image>();
		m_energyImages = m_energy.GetComponentsInChildren<Image>();
		MessageSystem.Receive(Message.ResetPlayers, OnResetPlayers);
    }

	private void OnDisable()
    {
		MessageSystem.StopReceiving(Message.ResetPlayers, OnResetPlayers);
    }

	private void OnResetPlayers(object obj)
	{
		ObjectPool.Remove(gameObject);
	}

	void Update ()
	{
		transform.Translate(Speed * Time.deltaTime, 0, 0);
		if ((Speed > 0 && transform.position.x > TargetTransform.position.x)
		    || (Speed < 0 && transform.position.x < TargetTransform.position.x))
		{
			ObjectPool.Remove(gameObject);
		}

		// Travel fraction is remapped so the cross-fade happens only between m_solidRange and
		// m_energyRange: with start x 0, target x 10, position 6 and ranges 0.4 and 0.8, fraction
		// 0.6 gives (0.6-0.4)/0.4 = 0.5; below 0.4 it clamps to 0 (fully solid), above 0.8 to 1
		// (fully energy).
		float percentage = Mathf.Abs(StartTransform.position.x - transform.position.x);
		percentage /= Mathf.Abs(StartTransform.position.x - TargetTransform.position.x);
		percentage -= m_solidRange;
		percentage /= m_energyRange - m_solidRange;
		percentage = Mathf.Clamp01(percentage);

		Color currentColour;
		for (int i = 0; i < m_solidImages.Length; i++)
		{
			currentColour = m_solidImages[i].color;
			currentColour.a = 1 - percentage;
			m_solidImages[i].color = currentColour;
		}

		for (int i = 0; i < m_energyImages.Length; i++)
		{
			currentColour = m_energyImages[i].color;
			currentColour.a = percentage;
			m_energyImages[i].color = currentColour;
		}
	}
}
