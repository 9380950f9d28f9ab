using UnityEngine;

/// <summary>
/// Drives blend shape 0 of each renderer from the loudness of an audio source, smoothed over time.
/// </summary>
public class RobotSpeakers : MonoBehaviour
{
    [SerializeField]
    private SkinnedMeshRenderer[] m_skinnedMeshRenderers;
    [SerializeField]
    private float m_damping;
    [SerializeField]
    private float m_magnitude;
    [SerializeField]
    private int m_numSamples;

    public AudioSource NonTrackAudio;

    private AudioSource m_audioSource;

    private float m_currentBlendPosition;
    private float[] m_audioData;

	// Use this for initialization
	private void Start ()
    {
        // Without an explicit source, falls back to the object tagged Track; if none is found,
        // Update does nothing.
        if (NonTrackAudio == null)
        {
            GameObject track = GameObject.FindGameObjectWithTag("Track");

            if (track != null)
            {
                m_audioSource = track.GetComponent<AudioSource>();
                m_audioData = new float[m_numSamples];
            }
        }
        else
        {
            m_audioSource = NonTrackAudio;
            m_audioData = new float[m_numSamples];
        }
	}
	
	// Update is called once per frame
	private void Update ()
    {
        if (m_audioSource != null && m_audioSource.clip != null)
        {
            // Sample some data from the audio source
            int position = m_audioSource.timeSamples;

            // Near the end of the clip the buffer is not refilled, so the last sampled block keeps
            // driving the speakers.
            if (position + m_audioData.Length < m_audioSource.clip.samples)
            {
                m_audioSource.clip.GetData(m_audioData, position);
            }

            // Work out the average RMS value
            float rms = 0;

            // Only every second sample is summed but the total is divided by the full length, so
            // the result is scaled down; e.g. a constant 0.5 signal gives sqrt(0.125) ≈ 0.35.
            for (int i = 0; i < m_audioData.Length; i+=2)
            {
                rms += Mathf.Pow(m_audioData[i], 2);
            }

            rms /= m_audioData.Length;
            rms = Mathf.Sqrt(rms);

            // Move towards this position using damping
            float newBlend = rms * m_magnitude;

            // Fraction clamped to 1 so a long frame snaps to the target; e.g. damping 0.2 at 60fps
            // moves about 8% of the way per frame. A damping of zero gives infinity, clamped to 1.
            m_currentBlendPosition = Mathf.Lerp(m_currentBlendPosition, newBlend, Mathf.Clamp01(Time.deltaTime / m_damping));

            // Tell every skinned mesh renderer (should each just have one blendshape) to move
            // it's blend shape to the new position
            for(int i = 0; i < m_skinnedMeshRenderers.Length; i++)
            {
                if (m_skinnedMeshRenderers[i] != null)
                {
                    m_skinnedMeshRenderers[i].SetBlendShapeWeight(0, m_currentBlendPosition);
                }
            }
        }
	}
}
