/*
 * Forwards each call by method name to the wrapped Java sampling-synth object, passing the
 * arguments unchanged. The two Create methods wrap the returned Java instrument in an
 * InstrumentConfig, and Load passes that wrapped Java object back to Java.
 */
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class SamplingSynthUnitImpl : SamplingSynthUnit
    {
        private readonly AndroidJavaObject _this;

        public SamplingSynthUnitImpl(AndroidJavaObject native)
        {
            _this = native;
        }

        public InstrumentConfig CreateExternalInstrument(string configPath)
        {
            return new InstrumentConfig(_this.Call<AndroidJavaObject>("createExternalInstrument", configPath));
        }

        public InstrumentConfig CreateInternalInstrument(string configPath)
        {
            return new InstrumentConfig(_this.Call<AndroidJavaObject>("createInternalInstrument", configPath));
        }

        public void PlayNote(int track, int note, int velocity)
        {
            _this.Call("playNote", track, note, velocity);
        }

        public void StopNote(int track, int note)
        {
            _this.Call("stopNote", track, note);
        }

        public void SetPedalStatus(int track, bool on)
        {
            _this.Call("setPedalStatus", track, on);
        }

        public void StopAllNotes(int track)
        {
            _this.Call("stopAllNotes", track);
        }

        public void SetNumberOfTracks(int nbTracks)
        {
            _this.Call("setNumberOfTracks", nbTracks);
        }

        public void Load(InstrumentConfig config)
        {
            // A null config throws NullReferenceException before Java is reached, because its Java
            // object is read first.
            _this.Call("load", config.GetAndroidJavaObject());
        }
    }
}
