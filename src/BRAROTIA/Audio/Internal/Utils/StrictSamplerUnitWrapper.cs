using System;
using System.Collections.Generic;

namespace BRAROTIA.Audio.Internal.Utils
{
    /// <summary>
    /// Strict wrapper for <see cref="SamplerUnit">SamplerUnit</see>.
    ///
    /// This class acts as a decorator for sampler unit, adding a strict layer above its API. No
    /// audio logic is made here. It only ensures compliance with the <see cref="SamplerUnit">SamplerUnit</see> API.
    ///
    /// In fact the audio behaviour between different implementations, or between a real sampler unit and a mocked sampler
    /// unit can be slightly different. This may result in unexpected behaviour when the game is integrated. The same
    /// bugs should be visible when a test is implemented with a real audio unit and with a mocked audio unit.
    /// Of course this driver would require more surface area to work again these possibly infinite imperfections.
    /// It would make more sense to clarify the spec and refactor some implementations.
    /// </summary>
    public class StrictSamplerUnitWrapper : SamplerUnit
    {
        private readonly SamplerUnit _samplerUnit;
        /// <summary>
        /// Ids from the last configuration; filled only once loading completes, so calls made
        /// during a load throw.
        /// </summary>
        private readonly List<string> _loadedSamples;
        private bool _isLoaded;
        private int _loadCount;

        /// <param name="samplerUnit">the decorated driver</param>
        public StrictSamplerUnitWrapper(SamplerUnit samplerUnit)
        {
            _samplerUnit = samplerUnit;
            _isLoaded = false;
            _loadedSamples = new List<string>();
            
            // Events are forwarded unconditionally, even before loading finishes.
            samplerUnit.SampleStarted += WrappedSamplerUnitOnSampleStarted;
            samplerUnit.SampleStopped += WrappedSamplerUnitOnSampleStopped;
        }

        /// Documented in the adapted <see cref="SamplerUnit" /> API.
        public event Action<string> SampleStarted;
        
        /// Documented in the adapted <see cref="SamplerUnit" /> API.
        public event Action<string> SampleStopped;
        
        /// Documented in the adapted <see cref="SamplerUnit" /> API.
        public void Load(SamplerConfiguration configuration, Action<LoadingResult> completion)
        {
            // Marked unloaded immediately so calls during a reload are rejected.
            _isLoaded = false;
            _loadedSamples.Clear();
            var load = ++_loadCount;
            
            _samplerUnit.Load(configuration, result =>
            {
                // A load overtaken by a later one only reports its result.
                if (load != _loadCount)
                {
                    completion(result);
                    return;
                }
                var sampleIds = ExtractSampleIds(configuration);
                // Ids are added even when the result is a failure; _isLoaded still blocks calls in
                // that case.
                _loadedSamples.AddRange(sampleIds);
                _isLoaded = result.IsSuccess();
                completion(result);
            });
        }

        /// Documented in the adapted <see cref="SamplerUnit" /> API.
        public void Start(string sampleId)
        {
            EnsureIsLoaded("Start", sampleId);
            _samplerUnit.Start(sampleId);
        }

        /// Documented in the adapted <see cref="SamplerUnit" /> API.
        public void Stop(string sampleId)
        {
            EnsureIsLoaded("Stop", sampleId);
            _samplerUnit.Stop(sampleId);
        }

        /// Documented in the adapted <see cref="SamplerUnit" /> API.
        public float GetTotalTime(string sampleId)
        {
            EnsureIsLoaded("GetTotalTime", sampleId);
            return _samplerUnit.GetTotalTime(sampleId);
        }

        /// Documented in the adapted <see cref="SamplerUnit" /> API.
        public void StopAll()
        {
            EnsureIsLoaded("StopAll");
            _samplerUnit.StopAll();
        }
        
        private void WrappedSamplerUnitOnSampleStarted(string sampleId)
        {
            SampleStarted?.Invoke(sampleId);
        }
        
        private void WrappedSamplerUnitOnSampleStopped(string sampleId)
        {
            SampleStopped?.Invoke(sampleId);
        }

        private void EnsureIsLoaded(string methodName, string sampleId)
        {
            EnsureIsLoaded(methodName);
            if (!_loadedSamples.Contains(sampleId))
            {
                throw new InvalidOperationException("The sample " + sampleId + " is not currently loaded.");
            }
        }
        
        private void EnsureIsLoaded(string methodName)
        {
            if (!_isLoaded)
            {
                throw new InvalidOperationException("Sampler Unit is not loaded. Cannot call: " + methodName);
            }
        }

        /// <summary>
        /// Duplicated ids across both lists are kept twice, which Contains tolerates.
        /// </summary>
        private static List<string> ExtractSampleIds(SamplerConfiguration configuration)
        {
            var sampleIds = new List<string>();
            
            var externalSamples = configuration.GetExternalSamples();
            foreach(var pair in externalSamples)
            {
                var sampleId = pair.Key;
                sampleIds.Add(sampleId);
            }
            
            var internalSamples = configuration.GetInternalSamples();
            foreach(var pair in internalSamples)
            {
                var sampleId = pair.Key;
                sampleIds.Add(sampleId);
            }

            return sampleIds;
        }
    }
}
