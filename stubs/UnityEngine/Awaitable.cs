// Stand-in for UnityEngine.Awaitable (CoreModule): MainThreadAsync continues on the main thread inside EngineHost's frames.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Awaitable
    {
        private readonly bool _onMainThread;
        private Awaitable(bool onMainThread) { _onMainThread = onMainThread; }

        public static Awaitable MainThreadAsync() => new(EngineHost.IsMainThread);

        public Awaiter GetAwaiter() => new(_onMainThread);

        public readonly struct Awaiter : INotifyCompletion
        {
            private readonly bool _done;
            internal Awaiter(bool done) { _done = done; }
            public bool IsCompleted => _done;
            public void OnCompleted(Action continuation) => EngineHost.Post(continuation);
            public void GetResult() { }
        }
    }
}
