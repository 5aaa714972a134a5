using System;
using System.Collections;
using System.Collections.Generic;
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
            if (job.Coroutine != null)
            {
                _coroutineLauncher.StopCoroutine(job.Coroutine);
            }
        }

        private static IEnumerator Run(AsyncJob job)
        {
            // Nested routines are stepped here too, so that an exception in any of them ends the job.
            var routines = new Stack<IEnumerator>();
            routines.Push(job.Routine);
            while (routines.Count > 0)
            {
                object current;
                try
                {
                    if (!routines.Peek().MoveNext())
                    {
                        routines.Pop();
                        continue;
                    }
                    current = routines.Peek().Current;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    job.OnCompleted(false);
                    yield break;
                }

                if (current is IEnumerator nested)
                {
                    routines.Push(nested);
                    continue;
                }
                yield return current;
            }
            job.OnCompleted(true);
        }
    }
}
