/*
 * isFinish is the shared signal: RunStep clears it, and the coroutine sets it only after both
 * loads report. LaunchFlowController polls it and the rendering routine waits on it. The engine is
 * kept in a field so rendering can be turned on from a separate routine, whichever call comes
 * first.
 */
using System;
using System.Collections;
using BRAROTIA.Audio;
using UnityEngine;
using Utils;

namespace LaunchFlow
{
    /// <summary>
    /// Builds the audio engine, then loads the selected guitar's sampling synth and the UI sound
    /// samples. It reports the engine once both loads have reported.
    /// </summary>
    public class LoadSoundSystemStep
    {
        /// <summary>
        /// False from construction, and again at every RunStep until the current load finishes.
        /// </summary>
        public bool isFinish { get; private set; }
        private GuitarHolder _guitarHolder;
        private MonoBehaviour _monoBehaviour;
        private Action<MusicGamingAudioEngine> _callback;
        private MusicGamingAudioEngine _musicGamingAudioEngine;
        private AudioEngineFactory _audioEngineFactory;

        public LoadSoundSystemStep(
            MonoBehaviour monoBehaviour,
            AudioEngineFactory audioEngineFactory,
            GuitarHolder guitarHolder)
        {
            Precondition.CheckNotNull(guitarHolder);
            Precondition.CheckNotNull(audioEngineFactory);
            Precondition.CheckNotNull(monoBehaviour);

            _guitarHolder = guitarHolder;
            _monoBehaviour = monoBehaviour;
            _audioEngineFactory = audioEngineFactory;
            isFinish = false;
        }

        /// <summary>
        /// Calling it again replaces the stored callback and starts another load routine; a null
        /// callback is allowed.
        /// </summary>
        public void RunStep(Action<MusicGamingAudioEngine> callback = null)
        {
            isFinish = false;
            _callback = callback;
            _monoBehaviour.StartCoroutine(InitializeMusicPlayerRoutine());
        }

        public void ActivateAudioRendering()
        {
            _monoBehaviour.StartCoroutine(ActivateAudioRenderingRoutine());
        }

        /// <summary>
        /// Can start before loading ends: it waits on both the flag and the stored engine, then
        /// enables rendering once.
        /// </summary>
        private IEnumerator ActivateAudioRenderingRoutine()
        {
            yield return new WaitUntil(() => isFinish && _musicGamingAudioEngine != null);
            _musicGamingAudioEngine.SetAudioRendering(true);
        }

        private IEnumerator InitializeMusicPlayerRoutine()
        {
            MusicGamingAudioEngine audioEngine = _audioEngineFactory.CreateForApp(1, 5, 2);
            var sampler = audioEngine.GetSamplerUnit();
            var samplerLoadConfiguration = new SamplerConfiguration();
            var samplingSynth = audioEngine.GetSamplingSynthUnit();

            samplerLoadConfiguration.AddInternal("1", "SamplesBRAROTIA/pianoLearn_applause");
            samplerLoadConfiguration.AddInternal("2", "SamplesBRAROTIA/pianoLearn_scoreStar1");
            samplerLoadConfiguration.AddInternal("3", "SamplesBRAROTIA/pianoLearn_scoreStar2");
            samplerLoadConfiguration.AddInternal("4", "SamplesBRAROTIA/pianoLearn_scoreUp");
            samplerLoadConfiguration.AddInternal("5", "SamplesBRAROTIA/pianoLearn_click");

            // Both loads run at the same time. Each flag becomes true when its load reports, even on
            // a failure, so a failed load does not hold the launch forever.
            bool isSamplingSynthLoaded = false;
            samplingSynth.LoadInternal(_guitarHolder.selectedGuitar.FilePath,
                result => { isSamplingSynthLoaded = true; });

            bool isSamplerLoaded = false;
            sampler.Load(samplerLoadConfiguration, result => { isSamplerLoaded = true; });

            yield return new WaitUntil(() => isSamplingSynthLoaded && isSamplerLoaded);

            // The engine is stored and isFinish is set before the callback, so the callback can
            // itself call ActivateAudioRendering.
            _musicGamingAudioEngine = audioEngine;
            isFinish = true;
            _callback?.Invoke(audioEngine);
        }
    }
}
