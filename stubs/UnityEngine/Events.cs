// Stand-in for Unity's UnityEngine.Events (UnityAction, UnityEvent with runtime listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy(Func<object, object> remap);

        // A listener on an object of the copied hierarchy calls the copy, as Unity's persistent calls do.
        internal static T Rebind<T>(T call, Func<object, object> remap) where T : Delegate =>
            call.Target == null || ReferenceEquals(remap(call.Target), call.Target)
                ? call : (T)Delegate.CreateDelegate(typeof(T), remap(call.Target), call.Method);
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
        /// <summary>
        /// Listeners added with AddListener are copied into the clone here and retargeted by
        /// Rebind. In Unity such runtime listeners are not serialized, so an instantiated copy
        /// keeps only the persistent calls.
        /// </summary>
        internal override UnityEventBase Copy(Func<object, object> remap)
        {
            var e = (UnityEvent)MemberwiseClone();
            e.listeners = listeners.ConvertAll(l => Rebind(l, remap));
            return e;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke(T0 arg0) { foreach (var l in listeners.ToArray()) l(arg0); }
        internal override UnityEventBase Copy(Func<object, object> remap)
        {
            var e = (UnityEvent<T0>)MemberwiseClone();
            e.listeners = listeners.ConvertAll(l => Rebind(l, remap));
            return e;
        }
    }
}
