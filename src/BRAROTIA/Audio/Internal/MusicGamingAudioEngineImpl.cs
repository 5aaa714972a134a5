/*
 * Bundles up to three audio units, a multi-player, a sampler and a sampling synth, behind one
 * engine object, and any of them may be absent. Callers reach a unit only through its getter,
 * which throws ApplicationException when that unit was passed in as null, so a missing unit fails
 * when it is used, not when the engine is built.
 */
using System;

namespace BRAROTIA.Audio.Internal {
    using JetBrains.Annotations;

    public class MusicGamingAudioEngineImpl : MusicGamingAudioEngine {
        private readonly MultiPlayerUnit _multiPlayerUnit;

        private readonly SamplerUnit _samplerUnit;

        private readonly SamplingSynthUnit _samplingSynthUnit;


        /// <summary>
        /// Null is accepted for each unit; UnityEngineFactory passes null for any unit whose
        /// requested count is zero or less.
        /// </summary>
        public MusicGamingAudioEngineImpl([CanBeNullAttribute] MultiPlayerUnit multiPlayerUnit,
                                          [CanBeNullAttribute] SamplerUnit samplerUnit,
                                          [CanBeNullAttribute] SamplingSynthUnit samplingSynthUnit) {
            _multiPlayerUnit = multiPlayerUnit;
            _samplingSynthUnit = samplingSynthUnit;
            _samplerUnit = samplerUnit;
        }

        public MultiPlayerUnit GetMultiPlayerUnit() {
            if (_multiPlayerUnit == null) {
                throw new ApplicationException("Multi player unit not initialized.");
            }
            return _multiPlayerUnit;

        }

        public SamplerUnit GetSamplerUnit() {
            if (_samplerUnit == null) {
                throw new ApplicationException("Sampler unit not initialized.");
            }
            return _samplerUnit;
        }

        public SamplingSynthUnit GetSamplingSynthUnit() {
            if (_samplingSynthUnit == null) {
                throw new ApplicationException("Sampling synth unit not initialized.");
            }
            return _samplingSynthUnit;
        }

        /// <summary>
        /// Both lifecycle hooks do nothing here and are virtual, so a derived engine can override
        /// them.
        /// </summary>
        public virtual void SetAudioRendering(bool enable) {
            // nothing to do
        }

        public virtual void Destroy() {
            // nothing to do
        }
    }
}
