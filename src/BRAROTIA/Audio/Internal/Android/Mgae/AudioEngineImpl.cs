/*
 * Creates the Java audio engine from an Android context and whichever configs are non-null,
 * passing null for the rest. It then asks the Java engine for each unit whose config was given and
 * wraps that unit. Units without a config stay null, so their getters return null. A listener is
 * attached to the sampler wrapper as soon as it is created. Destroy forwards to the Java engine's
 * destroy method, and the C# unit wrappers keep their references afterwards.
 */
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class AudioEngineImpl : AudioEngine
    {
        #region Constructor

        public AudioEngineImpl(
            AndroidJavaObject context,
            AudioEngineConfig audioEngineConfig,
            SamplerConfig samplerConfig,
            SamplingSynthConfig samplingSynthConfig,
            MultiPlayerConfig multiPlayerConfig
        )
        {
            _this = new AndroidJavaObject(
                "com.brarotia.sdk.audioengine.musicgaming.AudioEngine",
                context,
                audioEngineConfig == null ? null : audioEngineConfig.GetAndroidJavaObject(),
                samplerConfig == null ? null : samplerConfig.GetAndroidJavaObject(),
                samplingSynthConfig == null ? null : samplingSynthConfig.GetAndroidJavaObject(),
                multiPlayerConfig == null ? null : multiPlayerConfig.GetAndroidJavaObject()
            );

            // A unit is requested from the Java engine only when its config was supplied, so no
            // getter call is made for a unit the engine was not configured with.
            if (multiPlayerConfig != null)
            {
                var nativeMultiPlayerUnit =
                    _this.Call<AndroidJavaObject>("getMultiPlayerUnit");
                _multiPlayerUnit = new MultiPlayerUnitImpl(nativeMultiPlayerUnit);
            }

            if (samplerConfig != null)
            {
                var nativeSampler = _this.Call<AndroidJavaObject>("getSamplerUnit");
                _samplerUnit = new SamplerUnitImpl(nativeSampler);
                // The listener is not stored in a field here; Attach is handed the wrapped sampler
                // right after that wrapper is built.
                var listener = new SamplerUnitImpl.Listener();
                listener.Attach(_samplerUnit);
            }

            if (samplingSynthConfig != null)
            {
                var synthUnit = _this.Call<AndroidJavaObject>("getSamplingSynthUnit");
                _samplingSynthUnit = new SamplingSynthUnitImpl(synthUnit);
            }
        }

        #endregion

        #region Public Methods

        public MultiPlayerUnit GetMultiPlayerUnit()
        {
            return _multiPlayerUnit;
        }

        public SamplerUnit GetSamplerUnit()
        {
            return _samplerUnit;
        }

        public SamplingSynthUnit GetSamplingSynthUnit()
        {
            return _samplingSynthUnit;
        }

        /// <summary>
        /// Only the Java engine is told to destroy itself; the config and unit wrapper objects held
        /// here are not changed.
        /// </summary>
        public void Destroy()
        {
            _this.Call("destroy");
        }

        #endregion

        #region Private Fields

        private readonly AndroidJavaObject _this;
        private readonly MultiPlayerUnitImpl _multiPlayerUnit;
        private readonly SamplerUnitImpl _samplerUnit;
        private readonly SamplingSynthUnitImpl _samplingSynthUnit;

        #endregion
    }
}
