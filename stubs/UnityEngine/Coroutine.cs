// Stand-in for the Unity engine's coroutines and yield instructions: yield null, WaitForSeconds (scaled
// time), WaitForEndOfFrame, nested IEnumerators, Coroutine handles and AsyncOperations.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>An IEnumerator that keeps the coroutine waiting while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        public float progress
        {
            // Progress here jumps from 0 to 1 when isDone is set, whereas Unity's value rises
            // while the operation runs.
            get { return isDone ? 1f : 0f; }
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        private readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        private object m_waitingFor;
        private float m_resumeTime;
        private int m_yieldFrame;

        internal bool Done { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner;
            Routine = routine;
            MethodName = methodName;
            m_stack.Push(routine);
        }

        internal void Stop()
        {
            Done = true;
        }

        internal bool Ready(bool endOfFrame)
        {
            if (Owner.m_destroyed || !Owner.gameObject.activeInHierarchy)
            {
                Done = true;
                return false;
            }
            if (m_waitingFor is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || Time.frameCount <= m_yieldFrame)
            {
                return false;
            }
            if (m_waitingFor is WaitForSeconds)
            {
                return Time.time >= m_resumeTime;
            }
            if (m_waitingFor is Coroutine)
            {
                return ((Coroutine)m_waitingFor).Done;
            }
            if (m_waitingFor is AsyncOperation)
            {
                return ((AsyncOperation)m_waitingFor).isDone;
            }
            return true;
        }

        /// <summary>Runs the routine to its next yield, following nested IEnumerators.</summary>
        internal void Advance()
        {
            while (!Done)
            {
                if (m_stack.Count == 0)
                {
                    Done = true;
                    return;
                }
                IEnumerator top = m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Done = true;
                    StandInEngine.LogException(e);
                    return;
                }
                if (!moved)
                {
                    m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(top is CustomYieldInstruction))
                {
                    m_stack.Push((IEnumerator)current);
                    continue;
                }
                m_waitingFor = current;
                m_yieldFrame = Time.frameCount;
                if (current is WaitForSeconds)
                {
                    m_resumeTime = Time.time + ((WaitForSeconds)current).m_seconds;
                }
                return;
            }
        }
    }
}
