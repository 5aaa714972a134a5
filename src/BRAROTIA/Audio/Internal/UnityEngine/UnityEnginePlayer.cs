using System;
using System.Collections;
using UnityEngine;


namespace BRAROTIA.Audio.Internal.UnityEngine {
    using JetBrains.Annotations;

    /// <summary>
    /// Unity player. State and end-of-file events are produced in C#, and end-of-file is timed by a
    /// coroutine, not read from the AudioSource.
    /// </summary>
    public class UnityEnginePlayer : Player {
        private readonly MonoBehaviour _monoBehaviour;

        private readonly AudioSource _audioSource;

        private string _name;

        private Coroutine _pendingReachedEndOfFileCoroutine;

        public event Action<Player, bool> PlayingStateChanged;

        public event Action<Player> EndOfFileReached;

        public UnityEnginePlayer(MonoBehaviour monoBehaviour, string name) {
            _monoBehaviour = monoBehaviour;
            _audioSource = _monoBehaviour.gameObject.AddComponent<AudioSource>();
            _audioSource.playOnAwake = false; // avoid auto play when setting clip
            _name = name;
        }

        public void LoadExternal(string diskPath, Action<LoadingResult> completion) {
            Stop(); // stop before loading any new clip

            // Loads synchronously on the calling thread; the clip is read once the request is done,
            // and not streamed, so it outlives the request.
            var www = new WWW("file://" + diskPath);
            while (!www.isDone) { } // w8 file to loaded /!\ required
            
            var clip =  www.GetAudioClip(false,false ,AudioType.MPEG);
            clip.name = _name + "(" + diskPath + ")";
            clip.LoadAudioData();
            www.Dispose();

            _audioSource.clip = clip;

            // fake async job  
            var loadingJob = FakeAsyncLoadingJob(completion);
            _monoBehaviour.StartCoroutine(loadingJob);
        }

        public void LoadInternal(string resourcePath, Action<LoadingResult> completion) {
            Stop(); // stop before loading any new clip

            // The as-cast gives null for a missing or non-audio resource.
            var clip = Resources.Load(resourcePath) as AudioClip;
            if (clip == null) {
                completion(LoadingResult.Error("Resource not found: " + resourcePath));
                return;
            }
            clip.name = _name + " (" + clip.name + ")";// rename clip
            _audioSource.clip = clip;

            // fake async job  
            var fakeAsyncJob = FakeAsyncLoadingJob(completion);
            _monoBehaviour.StartCoroutine(fakeAsyncJob);
        }

        public void Play() {
            // prevent multiple call to PlayerStateChanged event if player is already playing
            if (_audioSource.isPlaying) {
                return;
            }

            // Ensures only one end-of-file timer exists at a time.
            CancelPendingReachedEndOfFileCoroutine();

            _audioSource.Play();
            TriggerPlayingStateChanged(true);

            // reset reached end of file coroutine
            SchedulePendingReachedEndOfFileJob();
        }

        public void Pause() {
            if (_audioSource.isPlaying == false) {
                return;
            }
            CancelPendingReachedEndOfFileCoroutine(); // cancel end of file loop if stated
            _audioSource.Pause();
            TriggerPlayingStateChanged(false);
        }

        public void Stop() {
            // Read before Stop, because isPlaying is false afterwards.
            bool triggerStoppedEvent = _audioSource.isPlaying;

            CancelPendingReachedEndOfFileCoroutine(); // cancel end of file loop if stated
            _audioSource.Stop();

            if (triggerStoppedEvent) {
                TriggerPlayingStateChanged(false);
            }
        }

        public bool IsPlaying() {
          return _audioSource.isPlaying;
        }

        public float GetTotalTime() {
            return _audioSource.clip.length;
        }

        public float GetCurrentTime() {
            return _audioSource.time;
        }

        public void Seek(float time) {
            _audioSource.time = time;
            RescheduleEndOfFileIfPlaying(); // from the new position
        }

        public void SetVolume(float newVolume) {
            _audioSource.volume = newVolume;
        }

        public float GetVolume() {
            return _audioSource.volume;
        }

        public void SetSpeed(float newSpeed) {
            _audioSource.pitch = newSpeed;
            RescheduleEndOfFileIfPlaying(); // at the new speed
        }

        public float GetSpeed() {
            return _audioSource.pitch;
        }

        public void SetRepeat(bool enable) {
            _audioSource.loop = enable;
        }

        public bool IsRepeat() {
            return _audioSource.loop;
        }

        private void TriggerPlayingStateChanged(bool isPlaying) {
            if (PlayingStateChanged != null) {
                PlayingStateChanged(this, isPlaying);
            }
        }

        private void CancelPendingReachedEndOfFileCoroutine() {
            if (_pendingReachedEndOfFileCoroutine != null) {
                _monoBehaviour.StopCoroutine(_pendingReachedEndOfFileCoroutine);
                _pendingReachedEndOfFileCoroutine = null;
            }
        }

        private void RescheduleEndOfFileIfPlaying() {
            if (_audioSource.isPlaying) {
                CancelPendingReachedEndOfFileCoroutine();
                SchedulePendingReachedEndOfFileJob();
            }
        }

        private void SchedulePendingReachedEndOfFileJob() {
            var currentTime = _audioSource.time;
            var clip = _audioSource.clip;
            var clipLength = clip.length;
            // Clip time runs at pitch speed: at speed 2, a 10 s clip started at 4 s waits 3 s.
            var remainingTime =  (clipLength - currentTime) / _audioSource.pitch;
            var coroutine = PendingReachedEndOfFileJob(remainingTime);
            _pendingReachedEndOfFileCoroutine = _monoBehaviour.StartCoroutine(coroutine);
        }

        IEnumerator PendingReachedEndOfFileJob(float duration) {
            yield return new WaitForSeconds(duration);
            // Cleared before any rescheduling, so a later cancel never stops a finished coroutine.
            _pendingReachedEndOfFileCoroutine = null; // to avoid stopped coroutine call
            // With loop on, the event fires every clip length and playing stays true; without
            // loop, the state change is raised before the end event.
            if (_audioSource.loop) {
                TriggerReachedEndOfFileEvent();
                SchedulePendingReachedEndOfFileJob();
            } else {
                TriggerPlayingStateChanged(false);
                TriggerReachedEndOfFileEvent();
            }
        }

        private void TriggerReachedEndOfFileEvent() {
            if (EndOfFileReached != null) {
                EndOfFileReached(this);
            }
        }

        static IEnumerator FakeAsyncLoadingJob(Action<LoadingResult> completion) {
             yield return new WaitForSeconds(1.5f);
             completion(LoadingResult.Ok());
        }
    }
}
