/*
 * Native sampling synth. An instrument is created from a config path, as internal or external, and
 * then loaded; notes are played and stopped per track.
 */
namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public interface SamplingSynthUnit
    {
        InstrumentConfig CreateExternalInstrument(string configPath);
        InstrumentConfig CreateInternalInstrument(string configPath);
        void PlayNote(int track, int note, int velocity);
        void StopNote(int track, int note);
        void SetPedalStatus(int track, bool on);
        void StopAllNotes(int track);
        void SetNumberOfTracks(int nbTracks);
        void Load(InstrumentConfig config);
    }
}
