using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses instances of prefabs: Remove deactivates an instance and keeps it, and the next Create of
/// the same prefab hands it out again, active.
/// </summary>
public static class ObjectPool
{
    private static readonly Dictionary<GameObject, Stack<GameObject>> s_free = new Dictionary<GameObject, Stack<GameObject>>();
    private static readonly Dictionary<GameObject, GameObject> s_prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject Create(GameObject prefab)
    {
        Stack<GameObject> free;
        if (s_free.TryGetValue(prefab, out free))
        {
            while (free.Count > 0)
            {
                GameObject pooled = free.Pop();
                // A pooled instance goes with its parent when the parent is destroyed.
                if (pooled != null)
                {
                    pooled.SetActive(true);
                    return pooled;
                }
            }
        }
        GameObject instance = Object.Instantiate(prefab);
        s_prefabOf[instance] = prefab;
        return instance;
    }

    public static void Remove(GameObject instance)
    {
        GameObject prefab;
        if (!s_prefabOf.TryGetValue(instance, out prefab))
        {
            Object.Destroy(instance);
            return;
        }
        instance.SetActive(false);
        Stack<GameObject> free;
        if (!s_free.TryGetValue(prefab, out free))
        {
            free = new Stack<GameObject>();
            s_free.Add(prefab, free);
        }
        if (!free.Contains(instance))
        {
            free.Push(instance);
        }
    }

    /// <summary>Makes an instance ahead of its first use, so Create need not instantiate then.</summary>
    public static void Preload(GameObject prefab)
    {
        Remove(Create(prefab));
    }
}
