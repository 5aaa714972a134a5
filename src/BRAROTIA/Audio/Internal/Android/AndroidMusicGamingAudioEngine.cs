using BRAROTIA.Audio.Internal.Android.Mgae;

namespace BRAROTIA.Audio.Internal.Android
{
    public class AndroidMusicGamingAudioEngine : MusicGamingAudioEngineImpl
    {
        private readonly AudioEngine _audioEngine;

        public AndroidMusicGamingAudioEngine(
            AudioEngine audioEngine,
            MultiPlayerUnit multiPlayerUnit,
            SamplerUnit samplerUnit,
            SamplingSynthUnit samplingSynthUnit
        ) : base(multiPlayerUnit, samplerUnit, samplingSynthUnit)
        {
            _audioEngine = audioEngine;
        }

        public override void SetAudioRendering(bool enable)
        {
            _audioEngine.SetAudioRendering(enable);
        }
    }
}
