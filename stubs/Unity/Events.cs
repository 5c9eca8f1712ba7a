// Stand-in for the Unity engine's UnityEngine.Events: UnityEvent and its runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners are not serialized: a copy made by Instantiate starts with none.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] private List<Delegate> _listeners = new List<Delegate>();

        internal void Add(Delegate d) => _listeners.Add(d);
        internal void Remove(Delegate d) => _listeners.Remove(d);
        internal Delegate[] Snapshot() => _listeners.ToArray();

        public void RemoveAllListeners() => _listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);

        /// <summary>
        /// Only runtime listeners are called; Unity also calls the persistent listeners set in the
        /// Inspector, and this stub has none of those.
        /// </summary>
        public void Invoke()
        {
            foreach (UnityAction call in Snapshot()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Snapshot()) call(arg0);
        }
    }
}
