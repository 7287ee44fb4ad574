/*
 * Runs queued actions on Unity's main thread. Any thread may add a job, and Update takes at most
 * one per frame under the lock and runs it after releasing the lock. A job can therefore queue
 * another without blocking, and a long queue drains one job per frame.
 */
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Homebrewery.Code.Component
{
    internal sealed class MainThreadJobber : MonoBehaviour
    {
        internal static MainThreadJobber _current = null;
        private static readonly Queue<Action> _jobs = new Queue<Action>();

        private void Update()
        {
            Action job = null;
            lock (_jobs)
            {
                if (_jobs.Count > 0)
                {
                    job = _jobs.Dequeue();
                }
            }
            if (job != null)
            {
                job();
            }
        }

        internal static void AddJob(Action newjob)
        {
            // The queue is locked, so adding from several threads at once is covered.
            lock (_jobs)
            {
                _jobs.Enqueue(newjob);
            }
        }
    }
}
