// Stand-in for the Unity engine's AudioClip and AudioSource: a clip is samples of a length, silent
// unless SetData stored some; a source keeps its playback position, advanced in real time while it plays, and plays no sound.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private int m_samples;
        private int m_channels = 1;
        private int m_frequency = 44100;
        private float[] m_data;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_samples = lengthSamples;
            clip.m_channels = channels;
            clip.m_frequency = frequency;
            return clip;
        }

        public int samples
        {
            get { return m_samples; }
        }

        public int frequency
        {
            get { return m_frequency; }
        }

        public float length
        {
            get { return (float)m_samples / m_frequency; }
        }

        /// <summary>The samples stored by SetData from offsetSamples on; silence (zeros) where none were stored.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            System.Array.Clear(data, 0, data.Length);
            int start = offsetSamples * m_channels;
            if (m_data != null && start < m_data.Length)
            {
                // A read that runs past the clip's end leaves zeros here, where Unity wraps round
                // and reads the rest from the clip's start.
                System.Array.Copy(m_data, start, data, 0, System.Math.Min(data.Length, m_data.Length - start));
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_data == null)
            {
                m_data = new float[m_samples * m_channels];
            }
            int start = offsetSamples * m_channels;
            if (start < m_data.Length)
            {
                // Data that runs past the clip's end is dropped here, where Unity wraps it round
                // to the clip's start.
                System.Array.Copy(data, 0, m_data, start, System.Math.Min(data.Length, m_data.Length - start));
            }
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private static readonly List<AudioSource> s_playing = new List<AudioSource>();

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        private float m_time;
        private bool m_playing;

        static AudioSource()
        {
            StandInEngine.EndOfFrame += AdvanceAll;
        }

        public bool isPlaying
        {
            get { return m_playing && s_playing.Contains(this); }
        }

        public float time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public int timeSamples
        {
            get { return clip == null ? 0 : (int)(m_time * clip.frequency); }
            set { m_time = clip == null ? 0f : (float)value / clip.frequency; }
        }

        public void Play()
        {
            m_time = 0f;
            m_playing = clip != null;
            if (m_playing && !s_playing.Contains(this))
            {
                s_playing.Add(this);
            }
        }

        public void Pause()
        {
            s_playing.Remove(this);
        }

        public void UnPause()
        {
            if (m_playing && !s_playing.Contains(this))
            {
                s_playing.Add(this);
            }
        }

        public void Stop()
        {
            m_playing = false;
            m_time = 0f;
            s_playing.Remove(this);
        }

        private static void AdvanceAll()
        {
            foreach (AudioSource source in s_playing.ToArray())
            {
                if (source.m_destroyed || !source.isActiveAndEnabled)
                {
                    source.m_playing = false;
                    s_playing.Remove(source);
                    continue;
                }
                source.m_time += Time.unscaledDeltaTime * source.pitch;
                if (source.m_time >= source.clip.length)
                {
                    if (source.loop && source.clip.length > 0f)
                    {
                        source.m_time %= source.clip.length;
                    }
                    else
                    {
                        source.Stop();
                    }
                }
            }
        }
    }
}
