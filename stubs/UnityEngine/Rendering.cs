// Stand-in for the Unity engine's cameras, canvases, renderers, materials, textures, sprites, animators
// and particle systems: plain components that hold their values and draw or play nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Fixed from Screen when the camera is made, while Unity's aspect follows the camera's
        /// viewport and the screen size until it is set.
        /// </summary>
        public float aspect = (float)Screen.width / Screen.height;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera tagged "MainCamera", as in Unity.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class Texture : Object
    {
    }

    public sealed class RenderTexture : Texture
    {
        public int width;
        public int height;

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();

        public Texture mainTexture;

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_floats.TryGetValue(name, out value) ? value : 0f;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material[] materials = new Material[0];

        public Material material
        {
            // Gives the first entry itself, while Unity's material getter makes a copy of the
            // shared material for this renderer on first use and gives that copy; materials here
            // is a plain field, not a property that copies.
            get { return materials.Length > 0 ? materials[0] : null; }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
        public Rendering.ShadowCastingMode shadowCastingMode;
        public bool receiveShadows = true;
        public Rendering.ReflectionProbeUsage reflectionProbeUsage;
        public Rendering.LightProbeUsage lightProbeUsage;
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private List<float> m_blendShapeWeights = new List<float>();

        public void SetBlendShapeWeight(int index, float value)
        {
            while (m_blendShapeWeights.Count <= index)
            {
                m_blendShapeWeights.Add(0f);
            }
            m_blendShapeWeights[index] = value;
        }

        public float GetBlendShapeWeight(int index)
        {
            return index < m_blendShapeWeights.Count ? m_blendShapeWeights[index] : 0f;
        }
    }

    public sealed class LineRenderer : Renderer
    {
        [SerializeField] private List<Vector3> m_positions = new List<Vector3>();

        public int positionCount
        {
            get { return m_positions.Count; }
            set
            {
                while (m_positions.Count < value)
                {
                    m_positions.Add(Vector3.zero);
                }
                m_positions.RemoveRange(value, m_positions.Count - value);
            }
        }

        public int numPositions
        {
            get { return positionCount; }
            set { positionCount = value; }
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }
    }

    /// <summary>
    /// Holds its parameters; no state machine runs, so a float keeps the value last set. A trigger starts the
    /// clip the controller plays for it, and that clip's animation events call their function on the
    /// GameObject's scripts when their time comes (scaled time).
    /// </summary>
    public sealed class Animator : Behaviour
    {
        /// <summary>Not Unity API: an animation event of the clip that a trigger plays (the controller's data).</summary>
        [System.Serializable]
        public class ClipEvent
        {
            public string Trigger;
            public float Time;
            public string Function;
            public string Parameter;
        }

        private static readonly List<KeyValuePair<float, KeyValuePair<Animator, ClipEvent>>> s_pending = new List<KeyValuePair<float, KeyValuePair<Animator, ClipEvent>>>();

        private readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private readonly List<string> m_triggers = new List<string>();

        public List<ClipEvent> ClipEvents = new List<ClipEvent>();

        static Animator()
        {
            StandInEngine.EndOfFrame += FireDueEvents;
        }

        public float GetFloat(string name)
        {
            float value;
            return m_floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public void SetTrigger(string name)
        {
            m_triggers.Add(name);
            foreach (ClipEvent clipEvent in ClipEvents)
            {
                if (clipEvent.Trigger == name)
                {
                    s_pending.Add(new KeyValuePair<float, KeyValuePair<Animator, ClipEvent>>(UnityEngine.Time.time + clipEvent.Time, new KeyValuePair<Animator, ClipEvent>(this, clipEvent)));
                }
            }
        }

        /// <summary>Not Unity API: the triggers set so far, oldest first.</summary>
        public IList<string> TriggersSet
        {
            get { return m_triggers; }
        }

        private static void FireDueEvents()
        {
            foreach (KeyValuePair<float, KeyValuePair<Animator, ClipEvent>> due in s_pending.ToArray())
            {
                if (due.Key > UnityEngine.Time.time)
                {
                    continue;
                }
                s_pending.Remove(due);
                Animator animator = due.Value.Key;
                ClipEvent clipEvent = due.Value.Value;
                if (animator == null || !animator.isActiveAndEnabled)
                {
                    continue;
                }
                foreach (MonoBehaviour script in animator.GetComponents<MonoBehaviour>())
                {
                    if (clipEvent.Parameter == null)
                    {
                        StandInEngine.SendMessage(script, clipEvent.Function);
                    }
                    else
                    {
                        StandInEngine.SendMessage(script, clipEvent.Function, clipEvent.Parameter);
                    }
                }
            }
        }
    }

    public sealed class AnimationClip : Object
    {
        public float length = 1f;

        /// <summary>
        /// Does nothing, while Unity poses the GameObject as the clip has it at the given time.
        /// </summary>
        public void SampleAnimation(GameObject go, float time)
        {
        }
    }

    public sealed class Animation : Behaviour
    {
        public AnimationClip[] clips = new AnimationClip[0];
        private string m_playing;

        public AnimationClip GetClip(string name)
        {
            foreach (AnimationClip clip in clips)
            {
                if (clip != null && clip.name == name)
                {
                    return clip;
                }
            }
            return null;
        }

        public bool Play(string animation)
        {
            // The name is kept even when no clip has it, so isPlaying is then true until Stop,
            // while Unity plays nothing for an unknown name and clears isPlaying when a clip that
            // does not loop ends.
            m_playing = animation;
            return GetClip(animation) != null;
        }

        public void Stop()
        {
            m_playing = null;
        }

        /// <summary>
        /// Empty body, while Unity sets every playing animation back to its start.
        /// </summary>
        public void Rewind()
        {
        }

        public bool isPlaying
        {
            get { return m_playing != null; }
        }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] private bool m_emissionEnabled = true;
        [SerializeField] private Color m_startColor = Color.white;
        [SerializeField] private SkinnedMeshRenderer m_shapeRenderer;
        /// <summary>
        /// Starts false and is set only by Play, while a Unity particle system with its default
        /// Play On Awake setting starts playing when it is enabled.
        /// </summary>
        private bool m_playing;

        public uint randomSeed;

        public bool isPlaying
        {
            get { return m_playing; }
        }

        public void Play()
        {
            // Only this system is marked, while Unity's Play also plays the child particle systems
            // by default.
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_system;

            internal EmissionModule(ParticleSystem system)
            {
                m_system = system;
            }

            public bool enabled
            {
                get { return m_system.m_emissionEnabled; }
                set { m_system.m_emissionEnabled = value; }
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem m_system;

            internal MainModule(ParticleSystem system)
            {
                m_system = system;
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(m_system.m_startColor); }
                set { m_system.m_startColor = value.color; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_system;

            internal ShapeModule(ParticleSystem system)
            {
                m_system = system;
            }

            public SkinnedMeshRenderer skinnedMeshRenderer
            {
                get { return m_system.m_shapeRenderer; }
                set { m_system.m_shapeRenderer = value; }
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color)
            {
                this.color = color;
            }
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }

    public enum ReflectionProbeUsage
    {
        Off,
        BlendProbes,
        BlendProbesAndSkybox,
        Simple
    }

    public enum LightProbeUsage
    {
        Off,
        BlendProbes,
        UseProxyVolume,
        CustomProvided
    }
}
