using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android
{
    /// <summary>
    /// Player backed by one native player: every call is forwarded with its index, and the native
    /// answers and events are raised on the Unity main thread.
    /// </summary>
    public class AndroidPlayer : Player
    {
        private class UnityDispatcher : MonoBehaviour
        {
            private readonly Queue<Action> _actions = new Queue<Action>();

            public void Post(Action action)
            {
                lock (_actions)
                {
                    _actions.Enqueue(action);
                }
            }

            private void Update()
            {
                while (true)
                {
                    Action action;
                    lock (_actions)
                    {
                        if (_actions.Count == 0) return;
                        action = _actions.Dequeue();
                    }
                    action();
                }
            }
        }

        private readonly int _index;
        private readonly Mgae.MultiPlayerUnit _multiPlayerUnit;
        private readonly UnityDispatcher _dispatcher;
        /// <summary>
        /// One load at a time: a load asked while this is set fails with AlreadyLoadingError.
        /// </summary>
        private Action<LoadingResult> _pendingLoadCompletion;

        public event Action<Player, bool> PlayingStateChanged;
        public event Action<Player> EndOfFileReached;

        public AndroidPlayer(int index, Mgae.MultiPlayerUnit multiPlayerUnit)
        {
            _index = index;
            _multiPlayerUnit = multiPlayerUnit;
            var go = new GameObject(name: "AndroidPlayerUnityDispatcher" + index);
            GameObject.DontDestroyOnLoad(go);
            _dispatcher = go.AddComponent<UnityDispatcher>();

            multiPlayerUnit.LoadCompleted += (playerIndex, result) =>
            {
                if (playerIndex == _index) _dispatcher.Post(() => CompleteLoad(result));
            };
            multiPlayerUnit.PlayingStateChanged += (playerIndex, isPlaying) =>
            {
                if (playerIndex == _index) _dispatcher.Post(() => PlayingStateChanged?.Invoke(this, isPlaying));
            };
            multiPlayerUnit.EndOfFileReached += playerIndex =>
            {
                if (playerIndex == _index) _dispatcher.Post(() => EndOfFileReached?.Invoke(this));
            };
        }

        public void LoadExternal(string diskPath, Action<LoadingResult> completion)
        {
            if (BeginLoad(completion)) _multiPlayerUnit.LoadExternal(_index, diskPath);
        }

        public void LoadInternal(string resourcePath, Action<LoadingResult> completion)
        {
            // The packaged file is the resource name with ".mp3" appended, as on iOS.
            if (BeginLoad(completion)) _multiPlayerUnit.LoadInternal(_index, resourcePath + ".mp3");
        }

        public void Play()
        {
            _multiPlayerUnit.Play(_index);
        }

        public void Pause()
        {
            _multiPlayerUnit.Pause(_index);
        }

        public void Stop()
        {
            _multiPlayerUnit.Stop(_index);
        }

        public bool IsPlaying()
        {
            return _multiPlayerUnit.IsPlaying(_index);
        }

        public float GetTotalTime()
        {
            return _multiPlayerUnit.GetTotalTime(_index);
        }

        public float GetCurrentTime()
        {
            return _multiPlayerUnit.GetCurrentTime(_index);
        }

        public void Seek(float time)
        {
            _multiPlayerUnit.Seek(_index, time);
        }

        public void SetVolume(float volume)
        {
            _multiPlayerUnit.SetVolume(_index, volume);
        }

        public float GetVolume()
        {
            return _multiPlayerUnit.GetVolume(_index);
        }

        public void SetSpeed(float speed)
        {
            _multiPlayerUnit.SetSpeed(_index, speed);
        }

        public float GetSpeed()
        {
            return _multiPlayerUnit.GetSpeed(_index);
        }

        public void SetRepeat(bool enable)
        {
            _multiPlayerUnit.SetRepeat(_index, enable);
        }

        public bool IsRepeat()
        {
            return _multiPlayerUnit.IsRepeat(_index);
        }

        private bool BeginLoad(Action<LoadingResult> completion)
        {
            if (_pendingLoadCompletion != null)
            {
                completion(LoadingResult.AlreadyLoadingError("Player " + _index + " has a load in progress."));
                return false;
            }

            _pendingLoadCompletion = completion;
            return true;
        }

        private void CompleteLoad(LoadingResult result)
        {
            var completion = _pendingLoadCompletion;
            _pendingLoadCompletion = null;
            completion?.Invoke(result);
        }
    }
}
