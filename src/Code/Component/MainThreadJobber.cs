using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Homebrewery.Code.Component
{
    /// <summary>
    /// Runs queued actions on Unity's main thread, one per frame.
    /// </summary>
    internal sealed class MainThreadJobber : MonoBehaviour
    {
        internal static MainThreadJobber _current = null;
        private static readonly Queue<Action> _jobs = new Queue<Action>();

        private void Update()
        {
            if (_jobs.Count > 0)
            {
                _jobs.Dequeue()();
            }
        }

        internal static void AddJob(Action newjob)
        {
            // The queue has no lock, so adding from several threads at once is not covered.
            _jobs.Enqueue(newjob);
        }
    }
}
