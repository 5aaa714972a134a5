/*
 * Builds an engine backed by Unity components attached to the given MonoBehaviour, creating each
 * unit only when its requested count is positive and leaving it null otherwise, so the engine's
 * getter for that unit throws.
 */
using UnityEngine;

namespace BRAROTIA.Audio.Internal.UnityEngine {
    using JetBrains.Annotations;

    public static class UnityEngineFactory {
        public static MusicGamingAudioEngine Create(MonoBehaviour monoBehaviour,
                                                    int nbPlayers,
                                                    int nbSamples,
                                                    int preferredNbTracks) {
            var multiPlayerUnit = nbPlayers > 0 ? new UnityEngineMultiPlayer(monoBehaviour, nbPlayers) : null;
            // nbSamples only decides whether the sampler exists; the count itself is not passed to
            // the sampler unit.
            var samplerUnit = nbSamples > 0 ? new UnityEngineSamplerUnit(monoBehaviour) : null;
            var samplingSynthUnit = preferredNbTracks > 0 ? new UnityEngineSamplingSynthUnit(monoBehaviour, preferredNbTracks, 6) : null;
            return new MusicGamingAudioEngineImpl(multiPlayerUnit, samplerUnit, samplingSynthUnit);
        }        
    }
}
