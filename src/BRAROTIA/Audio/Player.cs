/*
 * One player: it loads a resource, reports the load through a callback, and then plays or stops
 * it.
 */
using System;

namespace BRAROTIA.Audio
{
    public interface Player
    {
        void LoadInternal(string resourcePath, Action<LoadingResult> completion);
        void Play();
        void Stop();
    }
}
