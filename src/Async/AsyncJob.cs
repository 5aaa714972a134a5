using System;
using System.Collections;
using UnityEngine;

namespace Async
{
    /// <summary>
    /// A routine to run as a coroutine, and what to do when it ends: true at its end, false if it
    /// throws.
    /// </summary>
    public class AsyncJob
    {
        internal readonly IEnumerator Routine;
        internal readonly Action<bool> OnCompleted;
        internal Coroutine Coroutine;

        public AsyncJob(IEnumerator routine, Action<bool> onCompleted)
        {
            Routine = routine;
            OnCompleted = onCompleted;
        }
    }
}
