/*
 * Forwards a multi-track sampling synthesizer to native code: note, pedal and stop calls pass
 * straight through, while loading an instrument from a disk or resource directory is asynchronous.
 * Each Load stores its completion and returns; the native side later calls the matching succeeded
 * or failed method, which hands its LoadingResult to that stored completion once. The track count
 * kept here is sent with every load, so a SetNumberTracks call changes what later loads request.
 */
using System;
using System.Runtime.InteropServices;

namespace BRAROTIA.Audio.Internal.iOS {
    using JetBrains.Annotations;

    using Internal;

    public class IOSSamplingSynth : SamplingSynthUnit {
        private Action<LoadingResult> _pendingLoadExternalCompletion;
        private Action<LoadingResult> _pendingLoadInternalCompletion;
        /// <summary>
        /// Sent with each load; it starts as the preferred count given to the constructor and then
        /// follows SetNumberTracks.
        /// </summary>
        private int _nbTracks;

        [DllImport("__Internal", EntryPoint = "sampling_synth_loadExternal")]
        static extern void sampling_synth_loadExternal(string diskDirectoryPath,
            int nbTracks);

        [DllImport("__Internal", EntryPoint = "sampling_synth_loadInternal")]
        static extern void sampling_synth_loadInternal(string resourceDirectoryPath,
            int nbTracks);
        
        [DllImport("__Internal", EntryPoint = "sampling_synth_noteOn")]
        static extern void sampling_synth_noteOn(int trackIndex,
            int noteNumber,
            int velocity);

        [DllImport("__Internal", EntryPoint = "sampling_synth_noteOff")]
        static extern void sampling_synth_noteOff(int trackIndex,
            int noteNumber);

        [DllImport("__Internal", EntryPoint = "sampling_synth_pedalOn")]
        static extern void sampling_synth_pedalOn(int trackIndex);

        [DllImport("__Internal", EntryPoint = "sampling_synth_pedalOff")]
        static extern void sampling_synth_pedalOff(int trackIndex);

        [DllImport("__Internal", EntryPoint = "sampling_synth_stopAllNotes")]
        static extern void sampling_synth_stopAllNotes(bool clearAudio);

        [DllImport("__Internal", EntryPoint = "sampling_synth_setNumberTracks")]
        static extern void sampling_synth_setNumberTracks(int nbTracks);

        public IOSSamplingSynth(int preferredNbTracks) {
            _nbTracks = preferredNbTracks;
        }

        /// <summary>
        /// Overwrites any completion still pending for an external load, so only the latest caller
        /// is notified.
        /// </summary>
        public void LoadExternal(string diskDirectoryPath, Action<LoadingResult> completion) {
            _pendingLoadExternalCompletion = completion;
            sampling_synth_loadExternal(diskDirectoryPath, _nbTracks);
        }

        public void LoadInternal(string resourceDirectoryPath, Action<LoadingResult> completion) {
            _pendingLoadInternalCompletion = completion;
            sampling_synth_loadInternal(resourceDirectoryPath, _nbTracks);
        }

        /// <summary>
        /// Track, note and velocity values are passed on without any range check on this side.
        /// </summary>
        public void NoteOn(int trackIndex, int noteNumber, int velocity) {
            sampling_synth_noteOn(trackIndex, noteNumber, velocity);
        }

        public void NoteOff(int trackIndex, int noteNumber) {
            sampling_synth_noteOff(trackIndex, noteNumber);
        }

        public void PedalOn(int trackIndex) {
            sampling_synth_pedalOn(trackIndex);
        }

        public void PedalOff(int trackIndex) {
            sampling_synth_pedalOff(trackIndex);
        }

        /// <summary>
        /// Takes no track index, unlike the other note and pedal calls; clearAudio is forwarded
        /// unchanged.
        /// </summary>
        public void StopAllNotes(bool clearAudio) {
            sampling_synth_stopAllNotes(clearAudio);
        }

        /// <summary>
        /// Updates the stored count as well as the native one, so the next load asks for the same
        /// number of tracks.
        /// </summary>
        public void SetNumberTracks(int nbTracks) {
            _nbTracks = nbTracks;
            sampling_synth_setNumberTracks(nbTracks);
        }

        // native callback
        public void OnInternalLoadingInstrumentSucceeded(LoadingResult result) {
            // The succeeded and failed callbacks do the same hand-off, and the result itself tells
            // the caller which case occurred; clearing before invoking lets the completion start a
            // new load.
            if (_pendingLoadInternalCompletion != null) {
                var completion = _pendingLoadInternalCompletion;
                _pendingLoadInternalCompletion = null;
                completion(result);
            }
        }

        // native callback
        public void OnInternalLoadingInstrumentFailed(LoadingResult result) {
            if (_pendingLoadInternalCompletion != null) {
                var completion = _pendingLoadInternalCompletion;
                _pendingLoadInternalCompletion = null;
                completion(result);
            }
        }

        // native callback
        public void OnExternalLoadingInstrumentSucceeded(LoadingResult result) {
            // The external callbacks mirror the internal pair but use their own slot, so an
            // internal load and an external load can be pending together.
            if (_pendingLoadExternalCompletion != null) {
                var completion = _pendingLoadExternalCompletion;
                _pendingLoadExternalCompletion = null;
                completion(result);
            }
        }

        // native callback
        public void OnExternalLoadingInstrumentFailed(LoadingResult result) {
            if (_pendingLoadExternalCompletion != null) {
                var completion = _pendingLoadExternalCompletion;
                _pendingLoadExternalCompletion = null;
                completion(result);
            }
        }
    }
}
