// Stand-in for UnityEngine.Events (CoreModule): UnityEvent and UnityAction; Instantiate's copies drop run-time listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        private protected List<Delegate> _calls = new();

        public void RemoveAllListeners() => _calls.Clear();
        public int GetPersistentEventCount() => 0;
        /// <summary>The number of listeners added at run time.</summary>
        public int listenerCount => _calls.Count;

        internal UnityEventBase CopyForInstantiate()
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy._calls = new List<Delegate>();
            return copy;
        }
        private protected void Add(Delegate call) => _calls.Add(call);
        private protected void Remove(Delegate call) => _calls.RemoveAll(c => c.Equals(call));
        private protected void Raise(Action<Delegate> invoke)
        {
            foreach (Delegate d in _calls.ToArray())
            {
                try { invoke(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Raise(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Raise(d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Raise(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }
}
