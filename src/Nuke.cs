using UnityEngine;

/// <summary>
/// The bomb that the Nuke ability throws: a Bomb that its target disarms with taps, sounding its danger
/// once it is over the target's half.
/// </summary>
public class Nuke : Bomb
{
    public int TapsToDisarm;
    public AudioClip DangerSFX;

    private bool m_dangerPlayed;

    private void LateUpdate()
    {
        if (NormalisedTime < 0.5f)
        {
            m_dangerPlayed = false;
        }
        else if (!m_dangerPlayed)
        {
            m_dangerPlayed = true;
            Utils.Play2DSound(DangerSFX);
        }
    }
}
