/*
 * Builds the native music engine and the C# wrappers for its units in one pass. A count of zero or
 * less turns a unit off: its config stays null, the native engine receives null for it, and its
 * wrapper is null as well. For example, nbPlayers 0, nbSamples 4 and preferredNbTracks 8 give no
 * multi-player, a sampler sized for 4 samples and a synth with 8 tracks.
 */
using JetBrains.Annotations;
using BRAROTIA.Audio.Internal.Android.Mgae;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android
{
    public static class AndroidEngineFactory
    {
        #region Public Methods

        [UsedImplicitly]
        public static MusicGamingAudioEngine Create(
            MonoBehaviour monoBehaviour,
            int nbPlayers,
            int nbSamples,
            int preferredNbTracks
        )
        {
            var audioEngineConfig = new AudioEngineConfig(2, 0);

            var multiPlayerConfig = nbPlayers > 0 ? new MultiPlayerConfig(nbPlayers) : null;

            var samplerConfig = nbSamples > 0 ? new SamplerConfig(nbSamples, 2) : null;

            var samplingSynthConfig =
                preferredNbTracks > 0 ? new SamplingSynthConfig(preferredNbTracks, 30) : null;

            // The native engine is created against the current Unity Android activity, read from
            // UnityPlayer's static currentActivity field.
            var playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            var activityContext = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

            var audioEngineImpl = new AudioEngineImpl(
                activityContext,
                audioEngineConfig,
                samplerConfig,
                samplingSynthConfig,
                multiPlayerConfig
            );

            // Each wrapper is built only when its config exists, matching AudioEngineImpl, which
            // fetches a native unit only for a non-null config.
            var multiPlayer = multiPlayerConfig != null
                ? new AndroidMultiPlayer(audioEngineImpl.GetMultiPlayerUnit(), nbPlayers)
                : null;

            // The MonoBehaviour runs the sampler's and synth's loading coroutines, and it also
            // parents the sampler's dispatcher GameObject.
            var sampler = samplerConfig != null ? new AndroidSampler(monoBehaviour, audioEngineImpl.GetSamplerUnit()) : null;

            var samplingSynth = samplingSynthConfig != null
                ? new AndroidSamplingSynthUnit(monoBehaviour, preferredNbTracks, audioEngineImpl.GetSamplingSynthUnit())
                : null;

            return new AndroidMusicGamingAudioEngine(audioEngineImpl, multiPlayer, sampler, samplingSynth);
        }

        #endregion
    }
}
