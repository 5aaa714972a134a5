using System;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    /// <summary>
    /// Native players addressed by index; loads answer through LoadCompleted.
    /// </summary>
    public interface MultiPlayerUnit
    {
        event Action<int, LoadingResult> LoadCompleted;
        event Action<int, bool> PlayingStateChanged;
        event Action<int> EndOfFileReached;

        void LoadInternal(int playerIndex, string resourcePath);
        void LoadExternal(int playerIndex, string diskPath);
        void Play(int playerIndex);
        void Pause(int playerIndex);
        void Stop(int playerIndex);
        bool IsPlaying(int playerIndex);
        float GetTotalTime(int playerIndex);
        float GetCurrentTime(int playerIndex);
        void Seek(int playerIndex, float time);
        void SetVolume(int playerIndex, float volume);
        float GetVolume(int playerIndex);
        void SetSpeed(int playerIndex, float speed);
        float GetSpeed(int playerIndex);
        void SetRepeat(int playerIndex, bool enable);
        bool IsRepeat(int playerIndex);
    }
}
