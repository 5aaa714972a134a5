/*
 * Creates the Java-side config object for the native sampling synth, holding its track count and
 * maximum polyphony. The object is exposed so it can be passed into Java calls.
 */
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class SamplingSynthConfig
    {
        public SamplingSynthConfig(int nbTracks, int maxPolyphony)
        {
            _this = new AndroidJavaObject("com.brarotia.sdk.audioengine.musicgaming.SamplingSynthConfig", nbTracks, maxPolyphony);
        }

        private readonly AndroidJavaObject _this;

        public AndroidJavaObject GetAndroidJavaObject()
        {
            return _this;
        }
    }
}
