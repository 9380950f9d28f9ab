// Stand-in for the Unity engine's GameObject: components, activation and lookups, headless.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal Transform m_transform;
        internal bool m_activeSelf = true;
        internal bool m_isAsset;
        internal bool m_constructing;
        internal bool m_dontDestroyOnLoad;
        private string m_tag = "Untagged";

        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_isAsset = StandInEngine.BuildingPrefab;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(rect ? new RectTransform() : new Transform());
            StandInEngine.Register(this);
            foreach (Type type in components)
            {
                if (type != typeof(RectTransform) && type != typeof(Transform))
                {
                    AddComponent(type);
                }
            }
        }

        /// <summary>A GameObject that is not yet in the scene: used by Instantiate while it copies.</summary>
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            m_constructing = true;
            Attach(rect ? new RectTransform() : new Transform());
        }

        internal void Attach(Component component)
        {
            component.m_gameObject = this;
            if (component is Transform)
            {
                m_transform = (Transform)component;
                m_components.Insert(0, component);
            }
            else
            {
                m_components.Add(component);
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_tag; }
            // Any string is accepted here, while Unity throws when the tag is not defined in the
            // project's tag list.
            set { m_tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return m_tag == tag;
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        /// <summary>Active through its parents, ignoring whether it is in the scene (as for a prefab).</summary>
        internal bool ActiveInTree
        {
            get
            {
                Transform parent = m_transform.m_parent;
                return m_activeSelf && (parent == null || parent.gameObject.ActiveInTree);
            }
        }

        internal bool InScene
        {
            get
            {
                GameObject root = m_transform.root.gameObject;
                return !root.m_isAsset && !root.m_constructing && !m_destroyed;
            }
        }

        public bool activeInHierarchy
        {
            get { return InScene && ActiveInTree; }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
            {
                StandInEngine.HierarchyActiveChanged(this, now);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform))
            {
                if (!(m_transform is RectTransform))
                {
                    m_transform.BecomeRectTransform();
                }
                return m_transform;
            }
            // Types named by a RequireComponent attribute are not added here, while Unity also
            // adds any required component that the GameObject lacks.
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (activeInHierarchy)
            {
                StandInEngine.ComponentAdded(component);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            CollectComponents(typeof(T), found, false, true);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectComponents(typeof(T), found, true, includeInactive);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (t.gameObject.ActiveInTree)
                {
                    Component c = t.gameObject.GetComponent(typeof(T));
                    if (c != null)
                    {
                        return (T)(object)c;
                    }
                }
            }
            return default(T);
        }

        internal void CollectComponents<T>(Type type, List<T> found, bool children, bool includeInactive)
        {
            if (!includeInactive && !ActiveInTree)
            {
                return;
            }
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    found.Add((T)(object)c);
                }
            }
            if (children)
            {
                foreach (Transform child in m_transform.m_children)
                {
                    child.gameObject.CollectComponents(type, found, true, includeInactive);
                }
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in StandInEngine.SceneObjects())
            {
                // Only the object's own name is compared, so a path such as "Parent/Child" finds
                // nothing here, while Unity's Find follows such a path down the hierarchy.
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, while Unity throws.
            List<GameObject> found = new List<GameObject>();
            foreach (GameObject go in StandInEngine.SceneObjects())
            {
                if (go.m_tag == tag && go.activeInHierarchy)
                {
                    found.Add(go);
                }
            }
            return found.ToArray();
        }
    }
}
