/*
 * Wraps a Java AudioEngineConfig built from a channel count and a shared mode, so that the native
 * engine constructor can receive it through GetAndroidJavaObject.
 */
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class AudioEngineConfig
    {
        public AudioEngineConfig(int nbChannels, int sharedMode)
        {
            _this = new AndroidJavaObject(
                "com.brarotia.sdk.audioengine.musicgaming.AudioEngineConfig",
                nbChannels,
                sharedMode
            );
        }

        #region Private fields

        private readonly AndroidJavaObject _this;

        #endregion

        #region Public methods

        /// <summary>
        /// Returns the same Java object each time; it is created once, in the constructor.
        /// </summary>
        public AndroidJavaObject GetAndroidJavaObject()
        {
            return _this;
        }

        #endregion
    }
}
