/*
 * Wraps a Java sampler unit. Play, stop, duration and load calls are forwarded by method name, and
 * a Listener relays the native start and stop callbacks as C# events. The constructor does not set
 * a listener, so Listener.Attach must be called with this unit or the events never fire.
 */
using System;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class SamplerUnitImpl : SamplerUnit
    {
        /// <summary>
        /// Relays the native sample events to the unit; the native side may call it from its own
        /// thread.
        /// </summary>
        public class Listener : AndroidJavaProxy
        {
            private SamplerUnitImpl _unit;

            public Listener() : base("com.brarotia.sdk.audioengine.musicgaming.SamplerUnit$Listener")
            {
            }

            /// <summary>
            /// The unit is stored before registering with Java, so a callback that arrives right
            /// after registration already finds _unit set.
            /// </summary>
            public void Attach(SamplerUnitImpl unit)
            {
                _unit = unit;
                unit._this.Call("setListener", this);
            }

            /// <summary>
            /// Java calls this method by this exact name.
            /// </summary>
            private void onSampleStarted(int sampleIndex)
            {
                _unit.SampleStarted?.Invoke(sampleIndex);
            }

            private void onSampleStopped(int sampleIndex)
            {
                _unit.SampleStopped?.Invoke(sampleIndex);
            }
        }

        private readonly AndroidJavaObject _this;

        public event Action<int> SampleStarted;
        public event Action<int> SampleStopped;

        public SamplerUnitImpl(AndroidJavaObject native)
        {
            _this = native;
        }

        public void PlaySample(int index)
        {
            _this.Call("playSample", index);
        }

        public void StopSample(int index)
        {
            _this.Call("stopSample", index);
        }

        public float GetDuration(int index)
        {
            return _this.Call<float>("getDuration", index);
        }

        public void Load(SamplePathHolder holder)
        {
            _this.Call("load", holder.GetAndroidJavaObject());
        }
    }
}
