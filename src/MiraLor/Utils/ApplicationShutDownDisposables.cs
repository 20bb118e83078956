/*
 * Gathers disposables from any thread and disposes them in the order they were added when Dispose
 * runs.
 */
using System;
using System.Collections.Generic;

namespace MiraLor.Utils
{
    /// <summary>
    /// Collects objects to dispose when the application exits; each is disposed once.
    /// </summary>
    public class ApplicationShutDownDisposables : IDisposable
    {
        private readonly List<IDisposable> disposables = new List<IDisposable>();

        public void Add(IDisposable disposable)
        {
            lock (disposables)
            {
                disposables.Add(disposable);
            }
        }

        public void Dispose()
        {
            IDisposable[] toDispose;
            lock (disposables)
            {
                // Copied and cleared under the lock, then disposed outside it: a second Dispose
                // finds nothing, and an item added meanwhile waits for a later Dispose.
                toDispose = disposables.ToArray();
                disposables.Clear();
            }

            foreach (IDisposable disposable in toDispose)
            {
                disposable.Dispose();
            }
        }
    }
}
