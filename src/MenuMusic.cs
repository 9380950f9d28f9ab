using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MenuMusic : MonoBehaviour
{
    /// <summary>
    /// The last instance to wake overwrites this.
    /// </summary>
    private static MenuMusic s_instance;

    [SerializeField]
    private float m_fadeSpeed;

    [SerializeField]
    private float m_musicVolume;

    private float m_targetVolume;
    private bool m_playing;

    public static MenuMusic Instance { get { return s_instance; } }

    void Awake()
    {
        s_instance = this;
    }

    public AudioSource GetAudioSource()
    {
        return GetComponent<AudioSource>();
    }

    /// <summary>
    /// Play the menu music - fades in.
    /// </summary>
    public void StartPlaying()
    {
        if (!m_playing)
        {
            AudioSource source = GetComponent<AudioSource>();

            source.time = 0.0f;
            source.volume = 0.0f;
            // Fades from 0 up to m_musicVolume in Update; time reset restarts the clip from the
            // beginning.
            m_targetVolume = m_musicVolume;
            source.Play();
            m_playing = true;
        }
    }

    /// <summary>
    /// Stop the playback of the menu music - fades it
    /// </summary>
    public void StopPlaying()
    {
        if (m_playing)
        {
            // We don't actually stop the music... we just change the target volume to 0
            // The 'Update' function will slowly change the volume based on the target so the music fades.
            m_targetVolume = 0;

            // Clearing the flag lets Update stop the source once it is nearly silent, and lets
            // StartPlaying restart it.
            m_playing = false;
        }
    }

    void Update()
    {
        AudioSource source = GetComponent<AudioSource>();

        // Simple lerp towards our target volume - could use an animation curve here.
        source.volume = Mathf.Lerp(source.volume, m_targetVolume, Time.deltaTime * m_fadeSpeed);

        // We've faded to 0 - stop the clip
        if (!m_playing && source.volume < 0.001f)
            source.Stop();
    }
}
