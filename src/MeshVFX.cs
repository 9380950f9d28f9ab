/*
 * Switches effects on or off from an Animator float each frame. At or above m_threshold the normal
 * effects and particles run and the inverse sets are off; below it the reverse holds. Particles
 * are started or stopped only when their playing state differs from the target, so Play and Stop
 * are not called every frame.
 */
using UnityEngine;

public class MeshVFX : MonoBehaviour
{
	[SerializeField]
	private GameObject[] m_effects;
	[SerializeField]
	private ParticleSystem[] m_particles;
	[SerializeField]
	private GameObject[] m_inverseEffects;

	[SerializeField]
	private ParticleSystem[] m_inverseParticles;

	[SerializeField]
	private float m_threshold;
	[SerializeField]
	private string m_parameterName;
	[SerializeField]
	private Animator m_animator;

	void Update()
	{
		float value = m_animator.GetFloat(m_parameterName);
		// For example, with a threshold of 0.5, a value of exactly 0.5 counts as active but 0.49
		// does not.
		bool active = value >= m_threshold;

		for (int i = 0; i < m_effects.Length; ++i)
		{
			if (m_effects[i] != null)
			{
				m_effects[i].SetActive(active);
			}
		}
		for(int i = 0; i < m_particles.Length; ++i)
        {
			// An empty or destroyed entry is skipped before isPlaying is read.
			if(active && m_particles[i] != null && m_particles[i].isPlaying == false)
            {
				if (m_particles[i] != null)
				{
					m_particles[i].Play();
				}
			}
			else if(!active && m_particles[i] != null && m_particles[i].isPlaying == true)
            {
				if(m_particles[i] != null)
                {
					m_particles[i].Stop();
				}
			}
			
        }

		// Inverse objects mirror the main set and are active exactly when it is not.
		for (int i = 0; i < m_inverseEffects.Length; ++i)
		{
			if (m_inverseEffects[i] != null)
			{
				m_inverseEffects[i].SetActive(!active);
			}
		}

		for (int i = 0; i < m_inverseParticles.Length; ++i)
		{
			// As above, an empty or destroyed entry is skipped before isPlaying is read.
			if (active == false && m_inverseParticles[i] != null && m_inverseParticles[i].isPlaying == false)
			{
				if (m_inverseParticles[i] != null)
				{
					m_inverseParticles[i].Play();
				}
			}
			else if (active == true && m_inverseParticles[i] != null && m_inverseParticles[i].isPlaying == true)
			{
				if (m_inverseParticles[i] != null)
				{
					m_inverseParticles[i].Stop();
				}
			}

		}

	}
}
