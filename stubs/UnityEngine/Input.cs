// Stand-in for the Unity engine's touch input (Input.touchCount, GetTouch, Touch, TouchPhase). Nothing
// reads a screen: the host or a test puts fingers down, moves and lifts them through Input.Touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly List<Touch> s_touches = new List<Touch>();
        private static readonly List<Touch> s_queued = new List<Touch>();

        public static int touchCount
        {
            get { return s_touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        /// <summary>
        /// Not Unity API: a finger goes down (Began), moves (Moved) or lifts (Ended) at a screen position. Each
        /// finger changes once a frame, from the next frame, in the order given.
        /// </summary>
        public static void Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            s_queued.Add(new Touch { fingerId = fingerId, position = position, phase = phase });
        }

        internal static void BeginFrame()
        {
            s_touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_touches.Count; i++)
            {
                Touch held = s_touches[i];
                held.phase = TouchPhase.Stationary;
                held.deltaPosition = Vector2.zero;
                s_touches[i] = held;
            }
            List<int> changed = new List<int>();
            foreach (Touch next in s_queued.ToArray())
            {
                if (changed.Contains(next.fingerId))
                {
                    continue;
                }
                changed.Add(next.fingerId);
                s_queued.Remove(next);
                int index = s_touches.FindIndex(t => t.fingerId == next.fingerId);
                Touch touch = next;
                if (index < 0)
                {
                    s_touches.Add(touch);
                }
                else
                {
                    touch.deltaPosition = next.position - s_touches[index].position;
                    s_touches[index] = touch;
                }
            }
        }

        internal static void Reset()
        {
            s_touches.Clear();
            s_queued.Clear();
        }
    }
}
