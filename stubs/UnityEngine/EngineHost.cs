// Stand-in for Unity's player loop (CoreModule): the host runs frames in Unity's order; awaited code continues inside them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal sealed record PendingInvoke(string Method, float Due, float Repeat)
        {
            public float Due { get; set; } = Due;
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            internal readonly ConcurrentQueue<(SendOrPostCallback, object?)> _queue = new();
            public override void Post(SendOrPostCallback d, object? state) => _queue.Enqueue((d, state));
            public override void Send(SendOrPostCallback d, object? state)
            {
                if (Current == this) { d(state); return; }
                using var done = new ManualResetEventSlim();
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }
            public override SynchronizationContext CreateCopy() => this;
        }

        private static readonly MainThreadContext _context = new();
        private static readonly List<(Object target, float due)> _destroyQueue = new();

        /// <summary>The seconds one frame takes when the host doesn't say.</summary>
        public const float DefaultDeltaTime = 1f / 60f;

        /// <summary>Whether the caller runs on the engine's main thread (inside a frame or an Invoke).</summary>
        public static bool IsMainThread => SynchronizationContext.Current == _context;

        /// <summary>Posts work to run on the main thread in the next frame.</summary>
        public static void Post(Action action) => _context.Post(_ => action(), null);

        /// <summary>Runs host code as main-thread code: what it awaits continues inside later frames. An exception is logged, as Unity's player loop does, and the host goes on.</summary>
        public static void Invoke(Action action)
        {
            SynchronizationContext? previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(_context);
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        /// <summary>Runs one frame.</summary>
        public static void RunFrame(float deltaTime = DefaultDeltaTime) => Invoke(() => Frame(deltaTime));

        /// <summary>Runs frames until the condition holds, up to a number of frames; says whether it came to hold.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 6000, float deltaTime = DefaultDeltaTime)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame(deltaTime);
                if (_context._queue.IsEmpty && i > 10) Thread.Sleep(1);
            }
            return condition();
        }

        /// <summary>Runs frames covering the given seconds of game time.</summary>
        public static void RunSeconds(float seconds, float deltaTime = DefaultDeltaTime)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / deltaTime));
            for (int i = 0; i < frames; i++) RunFrame(deltaTime);
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            if (_destroyQueue.Any(d => ReferenceEquals(d.target, target))) return;
            _destroyQueue.Add((target, Time.time + delay));
        }

        private static void DrainPosted()
        {
            int n = _context._queue.Count;
            for (int i = 0; i < n && _context._queue.TryDequeue(out var work); i++)
            {
                try { work.Item1(work.Item2); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        private static IEnumerable<MonoBehaviour> LiveScripts()
        {
            foreach (GameObject g in GameObject._all.ToArray())
            {
                if (!Object.IsAlive(g) || !g.activeInHierarchy) continue;
                foreach (Component c in g._components.ToArray())
                    if (c is MonoBehaviour mb && Object.IsAlive(mb) && mb._live) yield return mb;
            }
        }

        private static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();

            DrainPosted();

            foreach (MonoBehaviour mb in LiveScripts())
                if (!mb._started && mb._live) { mb._started = true; Messages.Send(mb, "Start"); }

            // FixedUpdate is sent exactly once per frame, before Update, whatever deltaTime is,
            // unlike Unity, which runs it zero or more times per frame on a fixed timestep.
            foreach (MonoBehaviour mb in LiveScripts()) if (mb._started) Messages.Send(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in LiveScripts()) if (mb._started) Messages.Send(mb, "Update");

            foreach (MonoBehaviour mb in LiveScripts())
                foreach (PendingInvoke inv in mb._invokes.ToArray())
                {
                    if (!Object.IsAlive(mb) || Time.time < inv.Due || !mb._invokes.Contains(inv)) continue;
                    if (inv.Repeat > 0f) inv.Due += inv.Repeat;
                    else mb._invokes.Remove(inv);
                    Messages.Send(mb, inv.Method);
                }

            StepCoroutines(endOfFrame: false);
            DrainPosted();

            foreach (MonoBehaviour mb in LiveScripts()) if (mb._started) Messages.Send(mb, "LateUpdate");

            StepCoroutines(endOfFrame: true);

            foreach ((Object target, float due) in _destroyQueue.ToArray())
            {
                if (Time.time < due) continue;
                _destroyQueue.RemoveAll(d => ReferenceEquals(d.target, target));
                if (Object.IsAlive(target)) target.DestroyNow();
            }

            Input.EndFrame();
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (GameObject g in GameObject._all.ToArray())
            {
                if (!Object.IsAlive(g) || !g.activeInHierarchy) continue;
                foreach (Component c in g._components.ToArray())
                {
                    if (c is not MonoBehaviour mb || !Object.IsAlive(mb)) continue;
                    foreach (Coroutine co in mb._coroutines.ToArray())
                        if (co.Ready(endOfFrame)) co.Step();
                }
            }
        }
    }
}
