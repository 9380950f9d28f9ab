using UnityEngine;

/// <summary>
/// Makes this object's AudioSource follow game speed. It needs an AudioSource on the same
/// GameObject.
/// </summary>
public class OneShotAudio : MonoBehaviour {

	private AudioSource m_audioSource;
	
	
	// Use this for initialization
	void Start () {
	
		m_audioSource = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	private void Update ()
    {
        // Pitch tracks timeScale, so slow motion lowers the pitch and a timeScale of 0 silences
        // playback by giving pitch 0.
        m_audioSource.pitch = Time.timeScale;
	}
}
