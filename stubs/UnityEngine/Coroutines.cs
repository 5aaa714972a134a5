// Stand-in for Unity's coroutine scheduler and yield instructions, on the stand-in's simulated clock.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly Stack<int> pushFrames = new Stack<int>();
        internal object waiting;
        internal int yieldFrame;
        internal double resumeAt;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
        public override bool keepWaiting => !predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; protected internal set; }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() => running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{(ReferenceEquals(owner, null) ? "null" : owner.name)}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            co.pushFrames.Push(-1);
            running.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { co.done = true; break; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { co.done = true; Debug.LogException(e); break; }
                if (co.done) break;
                if (!more)
                {
                    co.stack.Pop();
                    // As in Unity, a parent waiting on a nested routine resumes no sooner than the next frame.
                    if (co.pushFrames.Pop() == Engine.frameCount && co.stack.Count > 0)
                    {
                        co.waiting = null;
                        co.yieldFrame = Engine.frameCount;
                        break;
                    }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); co.pushFrames.Push(Engine.frameCount); continue; }
                co.waiting = y;
                co.yieldFrame = Engine.frameCount;
                if (y is WaitForSeconds w) co.resumeAt = Engine.time + w.seconds;
                break;
            }
        }

        static bool Ready(Coroutine co) => co.waiting switch
        {
            WaitForSeconds _ => Engine.time >= co.resumeAt - 1e-6 && Engine.frameCount > co.yieldFrame,
            Coroutine c => c.done,
            AsyncOperation op => op.isDone,
            _ => Engine.frameCount > co.yieldFrame,
        };

        internal static void Tick()
        {
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (Ready(co)) Advance(co);
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Stop(Coroutine co) { if (co != null) co.done = true; }
        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var co in running) if (ReferenceEquals(co.owner, owner)) co.done = true;
        }
    }
}
