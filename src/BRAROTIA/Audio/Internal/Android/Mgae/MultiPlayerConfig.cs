/*
 * Creates the Java-side config object that gives the native multi-player unit its number of
 * players. The object is exposed so it can be passed into Java calls.
 */
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class MultiPlayerConfig
    {
        public MultiPlayerConfig(int nbPlayers)
        {
            _this = new AndroidJavaObject("com.brarotia.sdk.audioengine.musicgaming.MultiPlayerConfig", nbPlayers);
        }

        private readonly AndroidJavaObject _this;

        public AndroidJavaObject GetAndroidJavaObject()
        {
            return _this;
        }
    }
}
