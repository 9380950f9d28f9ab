/*
 * Runs in edit mode too: each disable reseeds every child particle system from its object's
 * instance ID plus the whole seconds of Time.time, so siblings get differing seeds.
 */
using UnityEngine;

/// <summary>
/// Randomise particles in the editor.
/// </summary>
[ExecuteInEditMode]
public class RandomiseParticles : MonoBehaviour
{
    private void OnDisable()
    {
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>(true);
        if(particles != null)
        {
            foreach(ParticleSystem particle in particles)
            {
                particle.randomSeed = (uint)particle.gameObject.GetInstanceID() + (uint)Time.time;
            }
        }
    }
}
