using UnityEngine;

/// <summary>
/// Pulses the target's scale to the loudness of the assigned AudioSource's clip, kicking to max
/// scale when the smoothed level crosses an adaptive threshold.
/// </summary>
public class AnimatedLogo : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_minScale;
    [SerializeField]
    private Vector3 m_maxScale;
    [SerializeField]
    private Transform m_target;

    private AudioSource m_audioSource;
    [SerializeField]
    private float m_decaySpeed;
    [SerializeField]
    private float m_logoShrinkSpeed;

    [SerializeField]
    private float m_threshold;
    [SerializeField]
    private float m_maxThreshold;
    [SerializeField]
    private float m_minThreshold;
    [SerializeField]
    private int m_numSamples;
    [SerializeField]
    private float m_thresholdDecay;

    private float m_normalisedTargetPos;

    private float m_smoothed;
    private float[] m_sampleBuffer;

    private bool m_trigger;

    void Start ()
    {
        m_sampleBuffer = new float[ m_numSamples ];
	}

    public void SetAudioSource(AudioSource source)
    {
        m_audioSource = source;
    }

    void Update ()
    {
        //threshold pushes
        if ( m_trigger )
        {
            // A kick set last frame is applied here, so the pulse shows one frame after detection.
            m_normalisedTargetPos = 1.0f;
            m_trigger = false;
        }

        if ( m_audioSource != null ) 
        {
            //shrink us based on the speed of shrink
            m_normalisedTargetPos -= Time.deltaTime * m_logoShrinkSpeed;
            m_normalisedTargetPos = Mathf.Clamp01( m_normalisedTargetPos );
            //apply the new ratio of max to min scale based on the shrink status [0..1]
            m_target.localScale = Vector3.Lerp( m_minScale, m_maxScale, m_normalisedTargetPos );

            int timeSamples = m_audioSource.timeSamples;
            //Grab the data from the audio clip
            if ( timeSamples + m_sampleBuffer.Length < m_audioSource.clip.samples )
            {
                m_audioSource.clip.GetData( m_sampleBuffer , timeSamples );
            }

            //compute the average of the sample buffer
            float average = 0.0f;
            // Only every second sample is summed, yet the divisor is the full length, so for a
            // stereo clip this is half the mean of one channel.
            for ( int i = 0; i < m_sampleBuffer.Length; i += 2 )
            { 
                average += Mathf.Abs( m_sampleBuffer[ i ] );
            }
            average /= m_sampleBuffer.Length;

            //instantly increase the smoothed value if the new average is higher
            if ( average > m_smoothed )
            {
                m_smoothed = average;
            }
            else
            {
                //decay back over time
                m_smoothed = Mathf.Lerp( m_smoothed, 0.0f, Time.deltaTime * m_decaySpeed );
            }


            // if the smoothed value exceeds the threshold - "kick" the animation
            if ( m_smoothed > m_threshold )
            {
                m_trigger = true;
                // After a kick the threshold jumps to its max and decays back, so one loud passage
                // cannot retrigger every frame.
                m_threshold = m_maxThreshold;
            }
            //decay the bar back into place
            m_threshold -= Time.deltaTime * m_thresholdDecay;
            m_threshold = Mathf.Clamp( m_threshold , m_minThreshold , m_maxThreshold );

        }
    }
}
