using System;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class MultiPlayerUnitImpl : MultiPlayerUnit
    {
        /// <summary>
        /// Relays the native player events; the native side may call it from its own thread.
        /// </summary>
        private class Listener : AndroidJavaProxy
        {
            private readonly MultiPlayerUnitImpl _unit;

            public Listener(MultiPlayerUnitImpl unit) : base("com.brarotia.sdk.audioengine.musicgaming.MultiPlayerUnit$Listener")
            {
                _unit = unit;
            }

            private void onLoadCompleted(int playerIndex, bool success, string message)
            {
                _unit.LoadCompleted?.Invoke(playerIndex, success ? LoadingResult.Ok() : LoadingResult.Error(message));
            }

            private void onPlayingStateChanged(int playerIndex, bool isPlaying)
            {
                _unit.PlayingStateChanged?.Invoke(playerIndex, isPlaying);
            }

            private void onEndOfFile(int playerIndex)
            {
                _unit.EndOfFileReached?.Invoke(playerIndex);
            }
        }

        private readonly AndroidJavaObject _this;

        public event Action<int, LoadingResult> LoadCompleted;
        public event Action<int, bool> PlayingStateChanged;
        public event Action<int> EndOfFileReached;

        public MultiPlayerUnitImpl(AndroidJavaObject native)
        {
            _this = native;
            _this.Call("setListener", new Listener(this));
        }

        public void LoadInternal(int playerIndex, string resourcePath)
        {
            _this.Call("loadInternalFile", playerIndex, resourcePath);
        }

        public void LoadExternal(int playerIndex, string diskPath)
        {
            _this.Call("loadExternalFile", playerIndex, diskPath);
        }

        public void Play(int playerIndex)
        {
            _this.Call("play", playerIndex);
        }

        public void Pause(int playerIndex)
        {
            _this.Call("pause", playerIndex);
        }

        public void Stop(int playerIndex)
        {
            _this.Call("stop", playerIndex);
        }

        public bool IsPlaying(int playerIndex)
        {
            return _this.Call<bool>("isPlaying", playerIndex);
        }

        public float GetTotalTime(int playerIndex)
        {
            return _this.Call<float>("getTotalTime", playerIndex);
        }

        public float GetCurrentTime(int playerIndex)
        {
            return _this.Call<float>("getCurrentTime", playerIndex);
        }

        public void Seek(int playerIndex, float time)
        {
            _this.Call("seek", playerIndex, time);
        }

        public void SetVolume(int playerIndex, float volume)
        {
            _this.Call("setVolume", playerIndex, volume);
        }

        public float GetVolume(int playerIndex)
        {
            return _this.Call<float>("getVolume", playerIndex);
        }

        public void SetSpeed(int playerIndex, float speed)
        {
            _this.Call("setSpeed", playerIndex, speed);
        }

        public float GetSpeed(int playerIndex)
        {
            return _this.Call<float>("getSpeed", playerIndex);
        }

        public void SetRepeat(int playerIndex, bool enable)
        {
            _this.Call("setRepeat", playerIndex, enable);
        }

        public bool IsRepeat(int playerIndex)
        {
            return _this.Call<bool>("isRepeat", playerIndex);
        }
    }
}
