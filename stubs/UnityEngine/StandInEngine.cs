// Not part of Unity's API: the stand-in's own entry, through which host/ and the tests build prefabs,
// register scenes, and step frames. It runs the engine's part headless: the message order (Awake and
// OnEnable on activation, Start before the first Update, Update, coroutines, LateUpdate, end of frame,
// OnDisable, OnDestroy), delayed destruction and scene loads. It draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class StandInEngine
    {
        private static readonly List<GameObject> s_sceneObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<int, Action> s_scenes = new Dictionary<int, Action>();
        private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
        private static readonly List<Exception> s_exceptions = new List<Exception>();
        private static int s_pendingScene = -1;
        private static int s_buildingPrefab;

        /// <summary>Called once a frame, after LateUpdate, for the parts of the engine that play over time (audio).</summary>
        internal static event Action EndOfFrame;

        /// <summary>Exceptions thrown by the game's scripts; Unity logs them and carries on, and so does this.</summary>
        public static IReadOnlyList<Exception> Exceptions
        {
            get { return s_exceptions; }
        }

        /// <summary>Writes the log to standard output (the host's printed log).</summary>
        public static bool EchoLog = true;

        internal static bool BuildingPrefab
        {
            get { return s_buildingPrefab > 0; }
        }

        /// <summary>
        /// Builds a prefab: a GameObject kept out of the scene, as an asset is, so its scripts get no messages
        /// until it is instantiated. Every GameObject made inside build belongs to the prefab.
        /// </summary>
        public static GameObject Prefab(string name, Action<GameObject> build = null, params Type[] components)
        {
            s_buildingPrefab++;
            try
            {
                GameObject prefab = new GameObject(name, components);
                if (build != null)
                {
                    build(prefab);
                }
                return prefab;
            }
            finally
            {
                s_buildingPrefab--;
            }
        }

        private static readonly Dictionary<string, Object> s_bundleAssets = new Dictionary<string, Object>();

        /// <summary>What an asset bundle holds besides its files' placeholders: a prefab made by the host.</summary>
        public static void RegisterBundleAsset(string bundle, string asset, Object prefab)
        {
            s_bundleAssets[bundle + "/" + asset] = prefab;
        }

        internal static Object FindBundleAsset(string bundle, string asset)
        {
            Object prefab;
            return s_bundleAssets.TryGetValue(bundle + "/" + asset, out prefab) ? prefab : null;
        }

        /// <summary>Gives SceneManager.LoadScene(buildIndex) the code that fills that scene.</summary>
        public static void RegisterScene(int buildIndex, Action build)
        {
            s_scenes[buildIndex] = build;
        }

        /// <summary>Runs one frame of deltaTime unscaled seconds.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            // Step never sends FixedUpdate and runs no physics, unlike Unity, which calls
            // FixedUpdate zero or more times a frame before Update, so code placed in FixedUpdate
            // never runs here.
            Time.Advance(deltaTime);
            Input.BeginFrame();
            RunStarts();
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (behaviour.m_started && !behaviour.m_destroyed && behaviour.isActiveAndEnabled)
                {
                    SendMessage(behaviour, "Update");
                }
            }
            TickCoroutines(false);
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (behaviour.m_started && !behaviour.m_destroyed && behaviour.isActiveAndEnabled)
                {
                    SendMessage(behaviour, "LateUpdate");
                }
            }
            TickCoroutines(true);
            if (EndOfFrame != null)
            {
                EndOfFrame();
            }
            ProcessDestroys();
            ProcessSceneLoad();
        }

        /// <summary>Runs frames until the condition holds or maxFrames have passed; true if it held.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 6000, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Step(deltaTime);
            }
            return condition();
        }

        /// <summary>
        /// The app quits (OnApplicationQuit), then every object is destroyed and the scenes, resources, prefs and
        /// time are forgotten: a fresh engine.
        /// </summary>
        public static void Reset()
        {
            SendApplicationQuit();
            foreach (GameObject go in s_sceneObjects.ToArray())
            {
                if (go.transform.m_parent == null)
                {
                    DestroyNow(go);
                }
            }
            s_sceneObjects.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_destroyQueue.Clear();
            s_scenes.Clear();
            s_exceptions.Clear();
            s_pendingScene = -1;
            Resources.Clear();
            PlayerPrefs.Forget();
            Networking.StandInNetwork.Reset();
            Time.Reset();
            Input.Reset();
            s_bundleAssets.Clear();
            ServiceStandIns.Reset();
        }

        internal static void Register(GameObject go)
        {
            if (!go.m_isAsset)
            {
                s_sceneObjects.Add(go);
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            return s_sceneObjects.ToArray();
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in s_sceneObjects.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                }
                foreach (Component c in go.m_components.ToArray())
                {
                    if (!c.m_destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        #region Messages
        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (active)
            {
                Activate(go);
            }
            else
            {
                Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                ComponentAdded(component);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (go.activeInHierarchy && child.gameObject.activeInHierarchy)
                {
                    Activate(child.gameObject);
                }
            }
        }

        /// <summary>Sends the messages a script gets when its GameObject is (or becomes) active in the scene.</summary>
        internal static void ComponentAdded(Component component)
        {
            if (component.m_destroyed)
            {
                return;
            }
            if (!component.m_awoken)
            {
                component.m_awoken = true;
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    s_behaviours.Add(behaviour);
                    SendMessage(behaviour, "Awake");
                }
            }
            Behaviour b = component as Behaviour;
            if (b is MonoBehaviour && b.m_enabled && b.gameObject.activeInHierarchy && !b.m_destroyed)
            {
                SendMessage(b, "OnEnable");
            }
        }

        /// <summary>Walks the objects that were active below go (go itself is already marked inactive).</summary>
        private static void Deactivate(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.m_awoken && !behaviour.m_destroyed)
                {
                    StopCoroutines(behaviour, c => true);
                    if (behaviour.m_enabled)
                    {
                        SendMessage(behaviour, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.gameObject.m_activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        private static void RunStarts()
        {
            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
                {
                    if (!behaviour.m_started && !behaviour.m_destroyed && behaviour.isActiveAndEnabled)
                    {
                        behaviour.m_started = true;
                        started = true;
                        IEnumerator routine = SendMessage(behaviour, "Start") as IEnumerator;
                        if (routine != null)
                        {
                            behaviour.StartCoroutine(routine);
                        }
                    }
                }
            }
        }

        /// <summary>Sends OnApplicationPause(paused) to every active script, as the host does when the app is sent to the background.</summary>
        public static void SendApplicationPause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        /// <summary>Sends OnApplicationQuit to every active script.</summary>
        public static void SendApplicationQuit()
        {
            Broadcast("OnApplicationQuit");
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (MonoBehaviour behaviour in s_behaviours.ToArray())
            {
                if (!behaviour.m_destroyed && behaviour.isActiveAndEnabled)
                {
                    SendMessage(behaviour, message, args);
                }
            }
        }

        internal static object SendMessage(Object target, string message, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), message, args.Length);
            if (method == null)
            {
                return null;
            }
            return Invoke(target, method, args);
        }

        internal static object InvokeMethod(Object target, string methodName, params object[] args)
        {
            MethodInfo method = FindMethod(target.GetType(), methodName, args.Length);
            if (method == null && args.Length > 0 && FindMethod(target.GetType(), methodName, 0) != null)
            {
                // The inspector's void call: a method without parameters on an event that has some.
                method = FindMethod(target.GetType(), methodName, 0);
                args = new object[0];
            }
            if (method == null)
            {
                Debug.LogError(string.Format("{0} has no method {1} taking {2} argument(s)", target.GetType().Name, methodName, args.Length));
                return null;
            }
            return Invoke(target, method, args);
        }

        private static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void LogException(Exception e)
        {
            s_exceptions.Add(e);
            Debug.LogException(e);
        }

        private static MethodInfo FindMethod(Type type, string name, int argumentCount)
        {
            string key = type.FullName + ":" + name + ":" + argumentCount;
            MethodInfo found;
            if (s_methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == name && method.GetParameters().Length == argumentCount)
                    {
                        found = method;
                        break;
                    }
                }
            }
            s_methods[key] = found;
            return found;
        }
        #endregion

        #region Coroutines
        internal static void StartCoroutine(Coroutine coroutine)
        {
            s_coroutines.Add(coroutine);
            coroutine.Advance();
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (coroutine.Owner == owner && match(coroutine))
                {
                    coroutine.Stop();
                }
            }
        }

        private static void TickCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in s_coroutines.ToArray())
            {
                if (!coroutine.Done && coroutine.Ready(endOfFrame))
                {
                    coroutine.Advance();
                }
            }
            s_coroutines.RemoveAll(c => c.Done);
        }
        #endregion

        #region Destruction and scenes
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
            {
                s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
            }
        }

        private static void ProcessDestroys()
        {
            List<KeyValuePair<Object, float>> due = s_destroyQueue.FindAll(e => e.Value <= Time.time);
            s_destroyQueue.RemoveAll(e => e.Value <= Time.time);
            foreach (KeyValuePair<Object, float> entry in due)
            {
                DestroyNow(entry.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    go.m_activeSelf = false;
                    Deactivate(go);
                }
                SendDestroy(go);
                go.transform.SetParentInternal(null);
            }
            else if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (component != null)
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.m_awoken)
                {
                    StopCoroutines(behaviour, c => true);
                    if (behaviour.m_enabled && behaviour.gameObject.activeInHierarchy)
                    {
                        SendMessage(behaviour, "OnDisable");
                    }
                    SendMessage(behaviour, "OnDestroy");
                    s_behaviours.Remove(behaviour);
                }
                component.m_destroyed = true;
                component.gameObject.m_components.Remove(component);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void SendDestroy(GameObject go)
        {
            foreach (Component component in go.m_components.ToArray())
            {
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null && behaviour.m_awoken && !behaviour.m_destroyed)
                {
                    SendMessage(behaviour, "OnDestroy");
                    s_behaviours.Remove(behaviour);
                }
                component.m_destroyed = true;
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                SendDestroy(child.gameObject);
            }
            go.m_destroyed = true;
            s_sceneObjects.Remove(go);
        }

        internal static void LoadScene(int buildIndex)
        {
            s_pendingScene = buildIndex;
        }

        private static void ProcessSceneLoad()
        {
            if (s_pendingScene < 0)
            {
                return;
            }
            int index = s_pendingScene;
            s_pendingScene = -1;
            foreach (GameObject go in s_sceneObjects.ToArray())
            {
                if (go.transform.m_parent == null && !go.m_dontDestroyOnLoad)
                {
                    DestroyNow(go);
                }
            }
            Action build;
            if (s_scenes.TryGetValue(index, out build))
            {
                build();
            }
            else
            {
                Debug.LogError(string.Format("Scene with build index {0} couldn't be loaded because it has not been added to the build settings", index));
            }
        }
        #endregion
    }
}
