using UnityEngine;

/// <summary>
/// An ability's effects by effect level, with for each level the beast's hit reaction, the time the effect
/// takes to reach its target and its sound (SFX may be shorter or null).
/// </summary>
public class AbilityVFXContainer : MonoBehaviour
{
    public GameObject[] Effects;
    public BeastAnimation[] HitAnimations;
    public float[] TimeToImpact;
    public AudioClip[] SFX;
}
