/*
 * Android engine that passes its multi-player, sampler and sampling-synth units to the shared
 * MusicGamingAudioEngineImpl base.
 */
using BRAROTIA.Audio.Internal.Android.Mgae;

namespace BRAROTIA.Audio.Internal.Android
{
    public class AndroidMusicGamingAudioEngine : MusicGamingAudioEngineImpl
    {
        public AndroidMusicGamingAudioEngine(
            AudioEngine audioEngine,
            MultiPlayerUnit multiPlayerUnit,
            SamplerUnit samplerUnit,
            SamplingSynthUnit samplingSynthUnit
        ) : base(multiPlayerUnit, samplerUnit, samplingSynthUnit)
        {
        }
    }
}
