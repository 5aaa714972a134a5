/*
 * Drives one player of a native multi-player through static P/Invoke entry points, passing this
 * player's index with every call so that several IOSPlayer instances share one native engine.
 * Commands and queries go straight to native code and return its answer, and nothing is cached on
 * the managed side. Loading is asynchronous: each Load method stores its completion and returns,
 * and the native side later reports back through the Notify methods, which also relay
 * playing-state and end-of-file events to subscribers.
 */
using System;
using System.Runtime.InteropServices;

namespace BRAROTIA.Audio.Internal.iOS {
    using JetBrains.Annotations;
    using Internal;

    public class IOSPlayer : Player {
        /// <summary>
        /// "__Internal" binds to functions linked statically into the app binary, as Unity's iOS
        /// builds require, rather than to a separate library.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "multiPlayer_loadInternalFile")]
        static extern void multiPlayer_loadInternalFile(int playerIndex, string cRelativeFilePath);

        [DllImport("__Internal", EntryPoint = "multiPlayer_loadExternalFile")]
        static extern void multiPlayer_loadExternalFile(int playerIndex, string cAbsoluteFilePath);

        [DllImport("__Internal", EntryPoint = "multiPlayer_play")]
        static extern void multiPlayer_play(int playerIndex);

        [DllImport("__Internal", EntryPoint = "multiPlayer_pause")]
        static extern void multiPlayer_pause(int playerIndex);

        [DllImport("__Internal", EntryPoint = "multiPlayer_stop")]
        static extern void multiPlayer_stop(int playerIndex);

        [DllImport("__Internal", EntryPoint = "multiPlayer_isPlaying")]
        static extern bool multiPlayer_isPlaying(int playerIndex);

        [DllImport("__Internal", EntryPoint = "multiPlayer_getTotalTime")]
        static extern float multiPlayer_getTotalTime(int playerIndex);

        [DllImport("__Internal", EntryPoint = "multiPlayer_getCurrentTime")]
        static extern float multiPlayer_getCurrentTime(int playerIndex);

        [DllImport("__Internal", EntryPoint = "multiPlayer_seek")]
        static extern void multiPlayer_seek(int playerIndex, float time);

        [DllImport("__Internal", EntryPoint = "multiPlayer_setVolume")]
        static extern void multiPlayer_setVolume(int playerIndex, float newVolume);

        [DllImport("__Internal", EntryPoint = "multiPlayer_getVolume")]
        static extern float multiPlayer_getVolume(int playerIndex);

        [DllImport("__Internal", EntryPoint = "multiPlayer_setSpeed")]
        static extern void multiPlayer_setSpeed(int playerIndex, float newSpeed);

        [DllImport("__Internal", EntryPoint = "multiPlayer_getSpeed")]
        static extern float multiPlayer_getSpeed(int playerIndex);

        [DllImport("__Internal", EntryPoint = "multiPlayer_setReapeat")]
        static extern void multiPlayer_setReapeat(int playerIndex, bool enable);

        [DllImport("__Internal", EntryPoint = "multiPlayer_getIsReapeat")]
        static extern bool multiPlayer_getIsReapeat(int playerIndex);


        public event Action<Player, bool> PlayingStateChanged;

        public event Action<Player> EndOfFileReached;

        /// <summary>
        /// Selects this player's slot in the native engine; it is set once, in the constructor.
        /// </summary>
        public int index { get; private set; }

        /// <summary>
        /// There is one slot per load kind, so an external load and an internal load can be pending
        /// at the same time; a second load of the same kind replaces the first completion, which is
        /// then never called.
        /// </summary>
        private Action<LoadingResult> pendingLoadExternalCompletion;

        private Action<LoadingResult> pendingLoadInternalCompletion;

        public IOSPlayer(int index) {
            this.index = index;
        }


        /// <summary>
        /// Completion is not called here; it runs later when the native side calls
        /// NotifyLoadExternalCompleted.
        /// </summary>
        public void LoadExternal(string diskPath, Action<LoadingResult> completion) {
            pendingLoadExternalCompletion = completion;
            multiPlayer_loadExternalFile(index, diskPath);
        }

        public void LoadInternal(string resourceName, Action<LoadingResult> completion) {
            pendingLoadInternalCompletion = completion;
            // The .mp3 extension is added here, so "intro" is sent as "intro.mp3".
            var filename = resourceName + ".mp3"; // by convention
            multiPlayer_loadInternalFile(index, filename);
        }


        public void Play() {
            multiPlayer_play(index);
        }

        public void Pause() {
            multiPlayer_pause(index);
        }

        public void Stop() {
            multiPlayer_stop(index);
        }

        public float GetTotalTime() {
            return multiPlayer_getTotalTime(index);
        }

        public float GetCurrentTime() {
            return multiPlayer_getCurrentTime(index);
        }


        public bool IsPlaying() {
            return multiPlayer_isPlaying(index);
        }

        public void Seek(float time) {
            multiPlayer_seek(index, time);
        }

        public void SetVolume(float newVolume) {
            multiPlayer_setVolume(index, newVolume);
        }

        public float GetVolume() {
            return multiPlayer_getVolume(index);
        }

        public void SetSpeed(float newSpeed) {
            multiPlayer_setSpeed(index, newSpeed);
        }

        public float GetSpeed() {
            return multiPlayer_getSpeed(index);
        }

        public void SetRepeat(bool enable) {
            multiPlayer_setReapeat(index, enable);
        }

        public bool IsRepeat() {
            return multiPlayer_getIsReapeat(index);
        }


        /// <summary>
        /// Clears the stored completion before invoking it, so a repeated notification does nothing
        /// and a new load started inside the completion keeps its own callback; with nothing
        /// pending the call is ignored.
        /// </summary>
        public void NotifyLoadExternalCompleted(LoadingResult result) {
            if (pendingLoadExternalCompletion != null) {
                var completion = pendingLoadExternalCompletion;
                pendingLoadExternalCompletion = null;
                completion(result);
            }
        }

        /// <summary>
        /// Same hand-off as the external case, using the internal slot.
        /// </summary>
        public void NotifyLoadInternalCompleted(LoadingResult result) {
            if (pendingLoadInternalCompletion != null) {
                var completion = pendingLoadInternalCompletion;
                pendingLoadInternalCompletion = null;
                completion(result);
            }
        }

        /// <summary>
        /// Raised only from native notifications; Play, Pause and Stop do not fire it themselves,
        /// so subscribers see the state the native side reports.
        /// </summary>
        public void NotifyPlayingStateChanged(bool isPlaying) {
            if (PlayingStateChanged != null) {
                PlayingStateChanged(this, isPlaying);
            }
        }

        public void NotifyPlayerReachedEndOfFile() {
            if (EndOfFileReached != null) {
                EndOfFileReached(this);
            }
        }
    }
}
