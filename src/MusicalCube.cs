/*
 * Raises and lowers the object with the loudness of an audio source. Start picks the source,
 * either the assigned NonTrackAudio or else the AudioSource on the object tagged "Track", and
 * allocates a buffer of m_numSamples. Each LateUpdate then reads samples at the playback position
 * and sets local y to their root-mean-square level times m_magnitude.
 */
using UnityEngine;

public class MusicalCube : MonoBehaviour
{
	[SerializeField]
	private float m_magnitude = 0.0f;
	[SerializeField]
	private int m_numSamples = 0;
	public AudioSource NonTrackAudio = null;

	private AudioSource m_audioSource = null;
	private float[] m_audioData = null;

	private void Start()
	{
		if( NonTrackAudio == null )
		{
			GameObject trackGameObject = GameObject.FindGameObjectWithTag( "Track" );
			if( trackGameObject != null )
			{
				m_audioSource = trackGameObject.GetComponent<AudioSource>();
				m_audioData = new float[m_numSamples];
			}
		}
		else
		{
			m_audioSource = NonTrackAudio;
			m_audioData = new float[m_numSamples];
		}
	}

	private void LateUpdate()
	{
		if( m_audioSource != null && m_audioSource.clip != null )
		{
			int currentIndex = m_audioSource.timeSamples;
			// Near the end of the clip the read is skipped, so the previous buffer contents are
			// measured again.
			if(currentIndex + m_audioData.Length < m_audioSource.clip.samples)
			{
				m_audioSource.clip.GetData( m_audioData, currentIndex );
			}

			float sum = 0.0f;
			// Steps by two but divides by the whole buffer length. For example, a buffer of {0.5,
			// x, 0.5, x} sums to 0.5, which gives 0.5 / 4 = 0.125 and a square root of about
			// 0.354.
			for( int i = 0; i < m_audioData.Length; i += 2 )
			{
				sum += Mathf.Pow( m_audioData[i], 2 );	
			}
			sum /= m_audioData.Length;
			sum = Mathf.Sqrt( sum );

			float normalised = sum * m_magnitude;

			Vector3 localPosition = transform.localPosition;
			localPosition.y = normalised;
			transform.localPosition = localPosition;
		}
	}
}
