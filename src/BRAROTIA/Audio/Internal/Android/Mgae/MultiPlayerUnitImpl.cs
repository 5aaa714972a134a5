/*
 * Wraps a Java multi-player unit. Each call is forwarded by method name along with the player
 * index. A Listener proxy, registered in the constructor, turns the native load callback into the
 * LoadCompleted event.
 */
using System;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public class MultiPlayerUnitImpl : MultiPlayerUnit
    {
        /// <summary>
        /// Relays the native load answers; the native side may call it from its own thread.
        /// </summary>
        private class Listener : AndroidJavaProxy
        {
            private readonly MultiPlayerUnitImpl _unit;

            public Listener(MultiPlayerUnitImpl unit) : base("com.brarotia.sdk.audioengine.musicgaming.MultiPlayerUnit$Listener")
            {
                _unit = unit;
            }

            /// <summary>
            /// Java calls this method by its name, so the name and signature must stay as they are
            /// even though no C# code calls it. On failure the result keeps the native message; on
            /// success the description is empty.
            /// </summary>
            private void onLoadCompleted(int playerIndex, bool success, string message)
            {
                _unit.LoadCompleted?.Invoke(playerIndex, success ? LoadingResult.Ok() : LoadingResult.Error(message));
            }
        }

        private readonly AndroidJavaObject _this;

        public event Action<int, LoadingResult> LoadCompleted;

        public MultiPlayerUnitImpl(AndroidJavaObject native)
        {
            _this = native;
            _this.Call("setListener", new Listener(this));
        }

        public void LoadInternal(int playerIndex, string resourcePath)
        {
            _this.Call("loadInternalFile", playerIndex, resourcePath);
        }

        public void Play(int playerIndex)
        {
            _this.Call("play", playerIndex);
        }

        public void Stop(int playerIndex)
        {
            _this.Call("stop", playerIndex);
        }
    }
}
