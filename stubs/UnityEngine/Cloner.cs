// Stand-in for the Unity engine's Instantiate: copies a GameObject with its children and components as
// Unity copies a prefab. Serialized fields (public or [SerializeField], of serializable types) are copied
// deeply; references to objects inside the copied hierarchy are pointed at their copies; fields Unity does
// not serialize keep the values the script's constructor gives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        public static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject;
            if (sourceObject == null && original is Component)
            {
                sourceObject = ((Component)original).gameObject;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            if (sourceObject == null)
            {
                Object copy = (Object)Create(original.GetType());
                CopyFields(original, copy, original.GetType(), typeof(Object), map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject clone = CopyHierarchy(sourceObject, map);
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
            {
                if (pair.Key is Component)
                {
                    Type stop = pair.Key is Behaviour ? typeof(Behaviour) : typeof(Component);
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), stop, map, 0);
                }
            }
            clone.name = sourceObject.name + "(Clone)";

            clone.transform.SetParentInternal(parent);
            if (parent != null && worldPositionStays && !position.HasValue)
            {
                clone.transform.position = sourceObject.transform.position;
                clone.transform.rotation = sourceObject.transform.rotation;
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
                clone.transform.rotation = rotation.Value;
            }
            Register(clone);
            clone.m_constructing = false;
            if (clone.activeInHierarchy)
            {
                StandInEngine.HierarchyActiveChanged(clone, true);
            }
            return map[original];
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy.m_activeSelf = source.m_activeSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.CopyFrom(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.m_components)
            {
                if (component is Transform || component.m_destroyed)
                {
                    continue;
                }
                Component componentCopy = (Component)Create(component.GetType());
                if (component is Behaviour)
                {
                    ((Behaviour)componentCopy).m_enabled = ((Behaviour)component).m_enabled;
                }
                copy.Attach(componentCopy);
                map[component] = componentCopy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                childCopy.m_constructing = false;
                childCopy.transform.SetParentInternal(copy.transform);
            }
            return copy;
        }

        private static void Register(GameObject go)
        {
            StandInEngine.Register(go);
            foreach (Transform child in go.transform.m_children)
            {
                Register(child.gameObject);
            }
        }

        private static object Create(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static void CopyFields(object source, object target, Type type, Type stop, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (IsSerialized(field))
                    {
                        field.SetValue(target, Copy(field.GetValue(source), map, depth));
                    }
                }
            }
        }

        internal static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsLiteral || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializableType(field.FieldType, true);
        }

        private static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type == typeof(object))
            {
                return false;
            }
            if (type.Namespace != null && type.Namespace.StartsWith("System"))
            {
                return false;
            }
            return type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null field or list item of a [Serializable] class type stays null in the copy
            // here. Unity's serialization instead fills it with a new instance holding default
            // values.
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(Copy(array.GetValue(i), map, depth + 1), i);
                }
                return arrayCopy;
            }
            IList list = value as IList;
            if (list != null)
            {
                IList listCopy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    listCopy.Add(Copy(item, map, depth + 1));
                }
                return listCopy;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine")
            {
                return value;
            }
            object copy = Create(type);
            CopyFields(value, copy, type, typeof(object), map, depth + 1);
            return copy;
        }
    }
}
