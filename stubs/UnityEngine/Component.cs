// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (CoreModule): lifecycle messages, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject = null!;
        internal bool _awoken;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject != null ? _gameObject.name : base.name; set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component? GetComponent(Type type) => gameObject.GetComponent(type);
        public Component? GetComponent(string type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component? component) => gameObject.TryGetComponent(type, out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
        public Component[] GetComponents(Type type) => gameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component? GetComponentInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => gameObject.GetComponentsInChildren(includeInactive, result);
        public void GetComponentsInChildren<T>(List<T> results) => gameObject.GetComponentsInChildren(results);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentsInChildren(t, includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName, object? value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName, object? parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.BroadcastMessage(methodName, parameter, options);

        /// <summary>The GameObject became active in the hierarchy (or the component was added to an active one).</summary>
        internal virtual void OnBecameActive()
        {
            if (!_awoken)
            {
                _awoken = true;
                Messages.Send(this, "Awake");
            }
        }
        internal virtual void OnBecameInactive() { }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            // Throws an exception here, unlike Unity, which refuses to destroy a Transform by
            // logging an error and leaves the component in place.
            if (this is Transform) throw new InvalidOperationException("Destroying the transform component is not allowed.");
            _gameObject._components.Remove(this);
            _destroyed = true;
        }

        internal virtual Component CloneComponent(GameObject owner)
        {
            var copy = (Component)CloneAsset();
            copy._gameObject = owner;
            copy._awoken = false;
            owner._components.Add(copy);
            return copy;
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        /// <summary>OnEnable has run and OnDisable has not followed it.</summary>
        internal bool _live;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_destroyed || _gameObject == null || _gameObject._awakeDeferred || !_gameObject.activeInHierarchy) return;
                if (value) GoLive();
                else GoDead();
            }
        }
        public bool isActiveAndEnabled => !_destroyed && _enabled && _gameObject.activeInHierarchy;

        internal override void OnBecameActive()
        {
            base.OnBecameActive();
            if (_enabled && !_destroyed && _gameObject.activeInHierarchy) GoLive();
        }
        internal override void OnBecameInactive()
        {
            if (_live) GoDead();
        }

        private void GoLive()
        {
            if (_live) return;
            _live = true;
            Messages.Send(this, "OnEnable");
        }
        private void GoDead()
        {
            if (!_live) return;
            _live = false;
            Messages.Send(this, "OnDisable");
        }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            if (_live) GoDead();
            if (_awoken) Messages.Send(this, "OnDestroy");
            base.DestroyNow();
        }

        internal override Component CloneComponent(GameObject owner)
        {
            var copy = (Behaviour)base.CloneComponent(owner);
            copy._live = false;
            return copy;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _started;
        internal List<Coroutine> _coroutines = new();
        internal List<EngineHost.PendingInvoke> _invokes = new();
        private CancellationTokenSource? _destroyCancellation;

        public bool useGUILayout { get; set; } = true;
        public CancellationToken destroyCancellationToken => (_destroyCancellation ??= new CancellationTokenSource()).Token;

        public static void print(object message) => Debug.Log(message);

        // ---- Coroutines ----

        public Coroutine? StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            _coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine? StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine? StartCoroutine(string methodName, object? value)
        {
            var m = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value })!;
            Coroutine? co = StartCoroutine(routine);
            if (co != null) co._methodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine? routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine co in _coroutines.ToArray()) if (co._root == routine) co.Stop();
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine co in _coroutines.ToArray()) if (co._methodName == methodName) co.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (Coroutine co in _coroutines.ToArray()) co.Stop();
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time) => _invokes.Add(new EngineHost.PendingInvoke(methodName, Time.time + time, -1f));
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            if (repeatRate <= 0.00001f && repeatRate != 0f) throw new UnityException("Invoke repeat rate has to be larger than 0.00001F");
            _invokes.Add(new EngineHost.PendingInvoke(methodName, Time.time + time, repeatRate));
        }
        public void CancelInvoke() => _invokes.Clear();
        public void CancelInvoke(string methodName) => _invokes.RemoveAll(i => i.Method == methodName);
        public bool IsInvoking() => _invokes.Count > 0;
        public bool IsInvoking(string methodName) => _invokes.Any(i => i.Method == methodName);

        internal override void OnBecameInactive()
        {
            base.OnBecameInactive();
            StopAllCoroutines();
        }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            base.DestroyNow();
            StopAllCoroutines();
            _invokes.Clear();
            _destroyCancellation?.Cancel();
        }

        internal override Component CloneComponent(GameObject owner)
        {
            var copy = (MonoBehaviour)base.CloneComponent(owner);
            copy._started = false;
            copy._coroutines = new();
            copy._invokes = new();
            copy._destroyCancellation = null;
            return copy;
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
        public UnityException(string message, Exception inner) : base(message, inner) { }
    }
}
