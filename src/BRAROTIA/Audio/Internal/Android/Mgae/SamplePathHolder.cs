using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    /// <summary>
    /// Sample paths in load order; the native sampler gives each one the index of its position.
    /// </summary>
    public class SamplePathHolder
    {
        private readonly AndroidJavaObject _this =
            new AndroidJavaObject("com.brarotia.sdk.audioengine.musicgaming.SamplePathHolder");

        public void AddResourcePath(string path)
        {
            _this.Call("addResourcePath", path);
        }

        public void AddDiskPath(string path)
        {
            _this.Call("addDiskPath", path);
        }

        public AndroidJavaObject GetAndroidJavaObject()
        {
            return _this;
        }
    }
}
