/*
 * Plays every child particle system each time the object is enabled and stops them when it is
 * disabled. After a serialized delay it hands the object back through ObjectPool.Remove. The timer
 * started in OnEnable is kept, so that OnDisable can stop it and a timer from an earlier
 * activation never fires late.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Pooled VFX, hide self when free to save performance
/// </summary>
public class PooledParticleVFX : MonoBehaviour
{
    [SerializeField]
    private float m_destroyAfter;
    
    private ParticleSystem[] m_particles;
    private Coroutine m_selfDestruct;

    private void Awake()
    {
        // Inactive children are included, so particle systems under disabled child objects are
        // still played and stopped.
        m_particles = GetComponentsInChildren<ParticleSystem>(true);
    }

    private void OnEnable()
    { 
        m_selfDestruct = StartCoroutine(SelfDestruct(m_destroyAfter));

        for(int i = 0; i < m_particles.Length; i++)
        {
            if(m_particles[i] != null)
            {
                m_particles[i].Play();
            }
        }
    }

    private void OnDisable()
    {
        StopCoroutine(m_selfDestruct);

        for(int i = 0; i < m_particles.Length; i++)
        {
            if(m_particles[i] != null)
            {
                m_particles[i].Stop();
            }
        }
    }
    
    private IEnumerator SelfDestruct(float timeToLive)
    {
        // WaitForSeconds runs in scaled time, so a zero time scale delays the removal.
        yield return new WaitForSeconds(timeToLive);
        ObjectPool.Remove(gameObject);
    }
}
