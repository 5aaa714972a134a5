/*
 * Creates the Java-side config object for the native sampler, holding the sample count and the
 * voice limit for each sample. The object is exposed so it can be passed into Java calls.
 */
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class SamplerConfig
    {
        public SamplerConfig(int nbSamples, int maxVoicesPerSample)
        {
            _this = new AndroidJavaObject("com.brarotia.sdk.audioengine.musicgaming.SamplerConfig", nbSamples, maxVoicesPerSample);
        }

        private readonly AndroidJavaObject _this;

        public AndroidJavaObject GetAndroidJavaObject()
        {
            return _this;
        }
    }
}
