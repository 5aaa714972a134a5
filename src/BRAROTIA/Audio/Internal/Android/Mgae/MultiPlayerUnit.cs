using System;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    /// <summary>
    /// Native players addressed by index; loads answer through LoadCompleted.
    /// </summary>
    public interface MultiPlayerUnit
    {
        event Action<int, LoadingResult> LoadCompleted;

        void LoadInternal(int playerIndex, string resourcePath);
        void Play(int playerIndex);
        void Stop(int playerIndex);
    }
}
