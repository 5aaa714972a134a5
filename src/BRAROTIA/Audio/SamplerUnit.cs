/*
 * Sampler addressed by a string sample id. It loads a SamplerConfiguration, starts and stops
 * samples, reports their length, and raises events that carry the id.
 */
using System;

namespace BRAROTIA.Audio
{
    public interface SamplerUnit
    {
        event Action<string> SampleStarted;
        event Action<string> SampleStopped;

        void Load(SamplerConfiguration configuration, Action<LoadingResult> completion);
        void Start(string sampleId);
        void Stop(string sampleId);
        float GetTotalTime(string sampleId);
        void StopAll();
    }
}
