using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    /// <summary>
    /// Native instrument description read from an instrument_config.json. Note file paths are
    /// resource paths for an internal instrument and disk paths for an external one.
    /// </summary>
    public class InstrumentConfig
    {
        private readonly AndroidJavaObject _this;

        public InstrumentConfig(AndroidJavaObject native)
        {
            _this = native;
        }

        public bool IsInternalInstrument()
        {
            return _this.Call<bool>("isInternalInstrument");
        }

        public string[] GetNoteFilePaths()
        {
            return _this.Call<string[]>("getNoteFilePaths");
        }

        public AndroidJavaObject GetAndroidJavaObject()
        {
            return _this;
        }
    }
}
