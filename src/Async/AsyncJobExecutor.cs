/*
 * Runs an AsyncJob's routine as a coroutine on a MonoBehaviour, stepping it by hand. An exception
 * inside the routine is logged and reported as false instead of stopping silently. Execute stores
 * the coroutine on the job so that Cancel can stop it later.
 */
using System;
using System.Collections;
using UnityEngine;
using Utils;

namespace Async
{
    /// <summary>
    /// Runs jobs on the given MonoBehaviour. A cancelled job reports nothing.
    /// </summary>
    public class AsyncJobExecutor
    {
        private readonly MonoBehaviour _coroutineLauncher;

        public AsyncJobExecutor(MonoBehaviour coroutineLauncher)
        {
            Precondition.CheckNotNull(coroutineLauncher);
            _coroutineLauncher = coroutineLauncher;
        }

        public void Execute(AsyncJob job)
        {
            job.Coroutine = _coroutineLauncher.StartCoroutine(Run(job));
        }

        public void Cancel(AsyncJob job)
        {
            // This is null when Execute was never called for the job, and then there is nothing to
            // stop.
            if (job.Coroutine != null)
            {
                _coroutineLauncher.StopCoroutine(job.Coroutine);
            }
        }

        private static IEnumerator Run(AsyncJob job)
        {
            var routine = job.Routine;
            while (true)
            {
                object current;
                // MoveNext and Current are inside the try, but the yield is outside it, because C#
                // forbids yield return inside a try block that has a catch.
                try
                {
                    if (!routine.MoveNext())
                    {
                        break;
                    }
                    current = routine.Current;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    job.OnCompleted(false);
                    yield break;
                }
                yield return current;
            }
            job.OnCompleted(true);
        }
    }
}
