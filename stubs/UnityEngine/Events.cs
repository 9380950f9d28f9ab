// Stand-in for the Unity engine's UnityEvent: listeners added in code, and the persistent calls that the
// inspector stores on a prefab (target, method, argument), copied and re-pointed by Instantiate.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class PersistentCall
    {
        public Object Target;
        public string MethodName;
        public int IntArgument;
        public float FloatArgument;
        public string StringArgument;
        public bool BoolArgument;
        public Object ObjectArgument;
        public int ArgumentKind;

        /// <summary>
        /// Unlike Unity, where a persistent call also has a call state that can switch it off or
        /// limit it to the editor, a call here has no such state and runs on every Invoke whenever
        /// its Target is set.
        /// </summary>
        internal void Invoke(object[] dynamicArguments)
        {
            if (Target == null)
            {
                return;
            }
            object[] args;
            switch (ArgumentKind)
            {
                case 1: args = new object[] { IntArgument }; break;
                case 2: args = new object[] { FloatArgument }; break;
                case 3: args = new object[] { StringArgument }; break;
                case 4: args = new object[] { BoolArgument }; break;
                case 5: args = new object[] { ObjectArgument }; break;
                default: args = dynamicArguments; break;
            }
            StandInEngine.InvokeMethod(Target, MethodName, args);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_persistentCalls = new List<PersistentCall>();

        /// <summary>
        /// Not Unity runtime API: what the inspector stores when a method is chosen for the event. The argument
        /// (int, float, string, bool or Object) is fixed, as the inspector's is; without one, the event's own
        /// arguments are passed.
        /// </summary>
        public void AddPersistentListener(Object target, string methodName, object argument = null)
        {
            PersistentCall call = new PersistentCall { Target = target, MethodName = methodName };
            if (argument is int) { call.IntArgument = (int)argument; call.ArgumentKind = 1; }
            else if (argument is float) { call.FloatArgument = (float)argument; call.ArgumentKind = 2; }
            else if (argument is string) { call.StringArgument = (string)argument; call.ArgumentKind = 3; }
            else if (argument is bool) { call.BoolArgument = (bool)argument; call.ArgumentKind = 4; }
            else if (argument is Object) { call.ObjectArgument = (Object)argument; call.ArgumentKind = 5; }
            m_persistentCalls.Add(call);
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (PersistentCall call in m_persistentCalls.ToArray())
            {
                call.Invoke(args);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_calls.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_calls.Remove(call);
        }

        public void Invoke()
        {
            InvokePersistent();
            foreach (UnityAction call in m_calls.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_calls.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_calls.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in m_calls.ToArray())
            {
                call(arg0);
            }
        }
    }
}
