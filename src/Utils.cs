using UnityEngine;

/// <summary>
/// Helpers shared across the game's scripts.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Plays a clip on a source of its own, which is destroyed when the clip ends (a looping clip plays
    /// until its source is destroyed).
    /// </summary>
    public static AudioSource Play2DSound(AudioClip clip, bool loop = false)
    {
        if (clip == null)
        {
            return null;
        }
        GameObject go = new GameObject("2DSound_" + clip.name);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.Play();
        if (!loop)
        {
            Object.Destroy(go, clip.length);
        }
        return source;
    }

    /// <summary>Plays a clip at no volume, which readies it so that its first real play starts at once.</summary>
    public static AudioSource Play2DSoundSilent(AudioClip clip)
    {
        AudioSource source = Play2DSound(clip);
        if (source != null)
        {
            source.volume = 0f;
        }
        return source;
    }

    public static void SafeSetActive(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }

    /// <summary>Starts the transitions of this type under go that wait to be triggered by code.</summary>
    public static void TriggerNonAutoTransitions(GameObject go, Transition.Type type)
    {
        foreach (Transition transition in go.GetComponentsInChildren<Transition>())
        {
            if (transition.Action == type && !transition.Automatic)
            {
                transition.Trigger();
            }
        }
    }

    /// <summary>Parks the transitions of this type under go at their start pose.</summary>
    public static void MoveTransitionsToStartPoint(GameObject go, Transition.Type type)
    {
        foreach (Transition transition in go.GetComponentsInChildren<Transition>())
        {
            if (transition.Action == type)
            {
                transition.MoveToStart();
            }
        }
    }
}
