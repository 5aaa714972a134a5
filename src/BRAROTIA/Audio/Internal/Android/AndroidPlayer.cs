using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android
{
    /// <summary>
    /// Player backed by one native player: every call is forwarded with its index, and the native
    /// load answers are raised on the Unity main thread.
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
        /// One pending callback; a second load before the first completes replaces it, and only the
        /// newer callback is invoked.
        /// </summary>
        private Action<LoadingResult> _pendingLoadCompletion;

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
        }

        public void LoadInternal(string resourcePath, Action<LoadingResult> completion)
        {
            _pendingLoadCompletion = completion;
            // The packaged file is the resource name with ".mp3" appended, as on iOS.
            _multiPlayerUnit.LoadInternal(_index, resourcePath + ".mp3");
        }

        public void Play()
        {
            _multiPlayerUnit.Play(_index);
        }

        public void Stop()
        {
            _multiPlayerUnit.Stop(_index);
        }

        private void CompleteLoad(LoadingResult result)
        {
            var completion = _pendingLoadCompletion;
            _pendingLoadCompletion = null;
            completion?.Invoke(result);
        }
    }
}
