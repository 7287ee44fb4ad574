// Stand-in for Unity's coroutine types and yield instructions (CoreModule), stepped by EngineHost's frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        public float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object? Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_until < 0f) _until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < _until) return true;
                _until = -1f;
                return false;
            }
        }
    }

    /// <summary>An operation that finishes on its own; a coroutine that yields it waits for isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;
        private Action<AsyncOperation>? _completed;
        public bool isDone => _isDone;
        /// <summary>
        /// Progress is only 0 or 1 in this stub, unlike Unity, where it rises while the operation
        /// runs and a scene load held by allowSceneActivation set to false stops at 0.9.
        /// </summary>
        public float progress => _isDone ? 1f : 0f;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (_isDone) value(this); else _completed += value; }
            remove => _completed -= value;
        }
        /// <summary>Marks the operation finished and calls the completed listeners.</summary>
        protected internal void Complete()
        {
            if (_isDone) return;
            _isDone = true;
            _completed?.Invoke(this);
            _completed = null;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal string? _methodName;
        private readonly Stack<IEnumerator> _stack = new();
        private object? _waitingOn;
        private float _resumeAt;
        internal bool _done;
        /// <summary>The frame the coroutine last yielded in; a plain yield waits for a later frame.</summary>
        private int _yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame => !_done && _waitingOn is WaitForEndOfFrame;

        internal void Stop()
        {
            _done = true;
            _owner._coroutines.Remove(this);
        }

        /// <summary>Whether the thing the coroutine yielded lets it go on in this phase of the frame.</summary>
        internal bool Ready(bool endOfFrame)
        {
            if (_done) return false;
            switch (_waitingOn)
            {
                case WaitForEndOfFrame: return endOfFrame;
                case null: return !endOfFrame && Time.frameCount > _yieldFrame;
                case WaitForSeconds: return !endOfFrame && Time.time >= _resumeAt;
                // Resumes in the next frame after Update, together with a plain yield, in this
                // stub, unlike Unity, which resumes it right after the next fixed step's
                // FixedUpdate and physics.
                case WaitForFixedUpdate: return !endOfFrame && Time.frameCount > _yieldFrame;
                case Coroutine other: return !endOfFrame && other._done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                case IEnumerator custom: return !endOfFrame && !custom.MoveNext();
                default: return !endOfFrame && Time.frameCount > _yieldFrame;
            }
        }

        /// <summary>Runs the coroutine on to its next yield.</summary>
        internal void Step()
        {
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object? current = top.Current;
                if (current is IEnumerator nested && current is not CustomYieldInstruction)
                {
                    _stack.Push(nested);
                    continue;
                }
                _waitingOn = current;
                _yieldFrame = Time.frameCount;
                if (current is WaitForSeconds w) _resumeAt = Time.time + w.m_Seconds;
                return;
            }
        }
    }
}
