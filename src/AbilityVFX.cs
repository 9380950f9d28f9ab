using UnityEngine;

/// <summary>
/// Part of an ability's effect that takes the colour of the champion using it.
/// </summary>
public class AbilityVFX : MonoBehaviour
{
    public void SetColour(Color colour)
    {
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
        {
            ParticleSystem.MainModule main = particles.main;
            main.startColor = new ParticleSystem.MinMaxGradient(colour);
        }
    }
}
