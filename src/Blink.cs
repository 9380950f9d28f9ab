/*
 * Runs the blink as a per-frame state machine in Update. blinkCounter accumulates Time.deltaTime
 * for whichever phase is active. Each phase ramps the weight over blinkDuration, then snaps to its
 * end value, zeroes the counter and hands over to the next phase. Every wait after the first lasts
 * a random time between blinkWaitMin and blinkWaitMax.
 */
using UnityEngine;

/// <summary>
/// Drives blend shape 0 on every child SkinnedMeshRenderer through a loop of wait, close, open,
/// then returnToRest.
/// </summary>
public class Blink : MonoBehaviour
{
    private enum BlinkPhase
    {
        close,
        open,
        returnToRest,
        wait,
    }

    public float            blinkDuration   = 0.07f;
    public float            blinkWaitMin    = 1;
    public float            blinkWaitMax    = 2.5f;
    public float            blinkAmount     = 99;
    public float            restPosition    = 40;

    /// <summary>
    /// Gathered once in Awake, so renderers added as children later are not driven.
    /// </summary>
    SkinnedMeshRenderer[]   skinnedMeshRenderers;

    float                   blinkCounter    = 0.0f;
    float                   blinkWaitTime;
    BlinkPhase              blinkPhase;

    void Awake()
    {
        skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
    }

    void Start()
    {
        blinkCounter    = 0.0f;
        // Only the first wait is fixed at the minimum.
        blinkWaitTime   = blinkWaitMin;
        blinkPhase      = BlinkPhase.wait;
    }

    void Update()
    {
        blinkCounter += Time.deltaTime;

        switch ( blinkPhase )
        {
        case BlinkPhase.close:
            if (blinkCounter < blinkDuration)
            {
                // Ramps up from restPosition rather than from 0. With defaults, halfway gives 40 +
                // 0.5 × 99 = 89.5, and the clamp reaches 99 at about 60% of blinkDuration.
                float v = Mathf.Min(restPosition + (blinkCounter / blinkDuration) * blinkAmount, blinkAmount);
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers )
                {
                    skinnedMeshRenderer.SetBlendShapeWeight( 0, v );
                }
            }
            else
            {
                // Snapping to the exact target on the final frame means a long frame can't leave a
                // partial weight.
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers )
                {
                    skinnedMeshRenderer.SetBlendShapeWeight( 0, blinkAmount );
                }
                blinkCounter    = 0.0f;
                blinkPhase      = BlinkPhase.open;
            }
            break;

        case BlinkPhase.open:
            if (blinkCounter < blinkDuration)
            {
                // Falls from restPosition/8 + blinkAmount toward restPosition/8. With defaults it
                // starts at 5 + 99 = 104, clamped to 99, and nears 5 before the else branch sets
                // 0.
                float v = Mathf.Min(restPosition/8.0f + (1.0f - (blinkCounter / blinkDuration)) * blinkAmount, blinkAmount);
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers )
                {
                    skinnedMeshRenderer.SetBlendShapeWeight( 0, v );
                }
            }
            else
            {
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers )
                {
                    skinnedMeshRenderer.SetBlendShapeWeight( 0, 0 );
                }
                blinkCounter    = 0.0f;
                // Only the open phase picks a random wait.
                blinkWaitTime   = UnityEngine.Random.Range( blinkWaitMin, blinkWaitMax );
                blinkPhase      = BlinkPhase.returnToRest;
            }
            break;

        case BlinkPhase.returnToRest:
            if (blinkCounter < blinkDuration)
            {
                // Ramps up from 0, where open leaves it, to restPosition.
                float v = Mathf.Min(blinkCounter/blinkDuration * restPosition, restPosition);
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers )
                {
                    skinnedMeshRenderer.SetBlendShapeWeight( 0, v );
                }
            }
            else
            {
                foreach (SkinnedMeshRenderer skinnedMeshRenderer in skinnedMeshRenderers )
                {
                    skinnedMeshRenderer.SetBlendShapeWeight( 0, restPosition );
                }
                blinkCounter    = 0.0f;
                blinkPhase      = BlinkPhase.wait;
            }
            break;

        case BlinkPhase.wait:
            // Wait writes no weight, so the blend shape holds restPosition from returnToRest.
            if (blinkCounter >= blinkWaitTime)
            {
                blinkCounter    = 0.0f;
                blinkPhase      = BlinkPhase.close;
            }
            break;
        }
    }

}
