/*
 * Reads every touch each frame and passes one gesture object per touch to all subscribers, in the
 * order they subscribed. Touch phases map to down, drag and release, and a finger held still
 * produces nothing that frame. Handlers are called on a copy of the list, so a handler may
 * subscribe or unsubscribe during dispatch.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the device's touches into gestures for whoever subscribed: a finger going down, dragging and
/// lifting.
/// </summary>
public class InputHandler : MonoBehaviour
{
    public enum GestureType
    {
        TouchDown,
        Drag,
        Release
    }

    public class Gesture
    {
        public GestureType m_gestureType;
        public Vector2 m_position;
        /// <summary>How far the finger moved since the last gesture (Drag).</summary>
        public Vector2 m_delta;
        public int m_fingerId;
    }

    public static InputHandler Instance { get; private set; }

    private readonly List<Action<Gesture>> m_subscribers = new List<Action<Gesture>>();

    private void Awake()
    {
        // The last InputHandler to wake becomes Instance.
        Instance = this;
    }

    public void Subscribe(Action<Gesture> handler)
    {
        m_subscribers.Add(handler);
    }

    public void UnSubscribe(Action<Gesture> handler)
    {
        m_subscribers.Remove(handler);
    }

    private void Update()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            Gesture gesture = new Gesture();
            gesture.m_position = touch.position;
            // This is Unity's deltaPosition, the movement since the previous frame.
            gesture.m_delta = touch.deltaPosition;
            gesture.m_fingerId = touch.fingerId;
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    gesture.m_gestureType = GestureType.TouchDown;
                    break;
                case TouchPhase.Moved:
                    gesture.m_gestureType = GestureType.Drag;
                    break;
                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    gesture.m_gestureType = GestureType.Release;
                    break;
                default:
                    // Stationary touches skip the dispatch below.
                    continue;
            }
            foreach (Action<Gesture> handler in m_subscribers.ToArray())
            {
                handler(gesture);
            }
        }
    }
}
