/*
 * Native sampler addressed by sample index. The start and stop events report that same index.
 */
using System;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public interface SamplerUnit
    {
        event Action<int> SampleStarted;
        event Action<int> SampleStopped;

        void PlaySample(int index);
        void StopSample(int index);
        float GetDuration(int index);
        void Load(SamplePathHolder holder);
    }
}
