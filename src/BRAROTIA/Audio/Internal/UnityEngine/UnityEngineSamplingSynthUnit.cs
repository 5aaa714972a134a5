/*
 * Plays single notes of a sampled instrument in Unity; each note number maps to one clip named by
 * the note as three digits followed by _127. LoadInternal and LoadExternal stop all notes, clear
 * the clip cache, rebuild the source pool, and record the instrument folder and whether it lives
 * under Resources or on disk. Clips are fetched on first use by NoteOn or NoteOff and cached per
 * note. Sources come from the pool by track and note, velocity sets the volume, and completion is
 * reported after a fixed delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.UnityEngine
{
    /// <summary>
    /// Unity Engine Sampling Synth Unit
    /// </summary>
    public class UnityEngineSamplingSynthUnit : SamplingSynthUnit
    {
        private readonly MonoBehaviour _monoBehaviour;
        /// <summary>
        /// Clips keyed by note number for the current instrument only; cleared whenever a different
        /// instrument is loaded.
        /// </summary>
        private readonly Dictionary<int, AudioClip> _audioClipCache;
        private readonly UnityEngineSamplingSynthAudioSourcePool _audioSourcesPool;

        /// <summary>
        /// Folder of the loaded instrument, null before the first load. Loading the same path again
        /// returns Ok at once and leaves the cache and pool untouched.
        /// </summary>
        private string _currentInstrumentPath;
        /// <summary>
        /// When true, clips come from Resources.Load; when false, from a WWW request.
        /// </summary>
        private bool _internalInstrument;

        public UnityEngineSamplingSynthUnit(MonoBehaviour monoBehaviour, int preferredNbTracks,
            int maxSimultaneousNotes)
        {
            _monoBehaviour = monoBehaviour;
            _audioClipCache = new Dictionary<int, AudioClip>();
            _audioSourcesPool = new UnityEngineSamplingSynthAudioSourcePool(_monoBehaviour, preferredNbTracks,
                maxSimultaneousNotes);
        }

        public void LoadExternal(string diskDirectoryPath, Action<LoadingResult> completion)
        {
            // Same instrument, no need to reload
            if (diskDirectoryPath == _currentInstrumentPath)
            {
                completion(LoadingResult.Ok());
                return;
            }

            UnloadCurrentInstrument();

            _currentInstrumentPath = diskDirectoryPath;
            _internalInstrument = false;

            // We don't really have an asynchronous job here. We just add a little delay to make it feel
            // like a real game setup.
            var job = FakeAsyncLoadingJob(completion);
            _monoBehaviour.StartCoroutine(job);
        }

        public void LoadInternal(string assetDirectoryPath, Action<LoadingResult> completion)
        {
            // Same asset, no need to reload
            if (assetDirectoryPath == _currentInstrumentPath)
            {
                completion(LoadingResult.Ok());
                return;
            }

            UnloadCurrentInstrument();
            
            _currentInstrumentPath = assetDirectoryPath;
            _internalInstrument = true;

            // We don't really have an asynchronous job here. We just add a little delay to make it feel
            // like a real game setup.
            var job = FakeAsyncLoadingJob(completion);
            _monoBehaviour.StartCoroutine(job);
        }

        public void NoteOn(int trackIndex, int noteNumber, int velocity)
        {
            var audioSource = GetAudioSource(trackIndex, noteNumber);
            
            var audioClip = GetAudioClip(noteNumber);

            // Velocity maps linearly onto a 0..1 volume: for example, 127 gives 1.0 and 64 gives
            // about 0.504.
            var volume = (float) velocity / 127;
            
            audioSource.clip = audioClip;
            audioSource.volume = volume;
            audioSource.Play();
        }

        /// <summary>
        /// Throws ApplicationException when the source found for this note holds a different clip.
        /// This happens, for example, when the note was never started on this track and an idle
        /// source with an older clip is handed out.
        /// </summary>
        public void NoteOff(int trackIndex, int noteNumber)
        {
            var audioSource = GetAudioSource(trackIndex, noteNumber);
            
            var audioClip = GetAudioClip(noteNumber);

            if (audioSource.clip != audioClip)
            {
                throw new ApplicationException("Can't turn off note " + noteNumber + " for track " + trackIndex + ". " +
                                               "Current note: " + audioClip.name);
            }
            
            audioSource.Stop();
        }

        public void PedalOn(int trackIndex)
        {
            // no-op -- not yet supported
        }

        public void PedalOff(int trackIndex)
        {
            // no-op -- not yet supported
        }

        /// <summary>
        /// The clearAudio flag has no effect here; every pooled source that is playing is stopped.
        /// </summary>
        public void StopAllNotes(bool clearAudio)
        {
            _audioSourcesPool.StopAllAudioSources();
        }

        /// <summary>
        /// New tracks get fresh sources, and removed top tracks have their sources destroyed.
        /// </summary>
        public void SetNumberTracks(int nbTracks)
        {
            _audioSourcesPool.SetNumberTracks(nbTracks);
        }

        private AudioClip GetAudioClip(int noteNumber)
        {
            if (_audioClipCache.ContainsKey(noteNumber))
            {
                return _audioClipCache[noteNumber];
            }

            var audioClip = LoadAudioClip(noteNumber);
            _audioClipCache.Add(noteNumber, audioClip);
            return audioClip;
            
        }

        private AudioClip LoadAudioClip(int noteNumber)
        {
            if (_internalInstrument)
            {
                var noteName = _currentInstrumentPath + "/" + noteNumber.ToString("D3") + "_127";
                return Resources.Load(noteName) as AudioClip;
            }
          
            var noteDesc = _currentInstrumentPath + "/" + noteNumber.ToString("D3") + "_127.mp3";
            var www = new WWW(noteDesc);
            // Waits until the request is done; the clip is not streamed, so it outlives the request.
            while (!www.isDone) { }
            var audioClip = www.GetAudioClip(false, false, AudioType.MPEG);
            
            audioClip.name = noteDesc;
            audioClip.LoadAudioData();
            
            www.Dispose();
            
            return audioClip;
        }

        private AudioSource GetAudioSource(int trackIndex, int noteNumber)
        {
            return _audioSourcesPool.GetAudioSource(trackIndex, noteNumber);
        }

        /// <summary>
        /// Notes are stopped before the pool's sources are destroyed, and the cache is emptied so
        /// that the new instrument's clips are loaded fresh.
        /// </summary>
        private void UnloadCurrentInstrument()
        {
            StopAllNotes(true);

            // Clear CACHE!
            _audioClipCache.Clear();
            _audioSourcesPool.Reset();
        }

        /// <summary>
        /// Completion always receives Ok after 1.5 seconds, since no clip is read during loading.
        /// </summary>
        private IEnumerator FakeAsyncLoadingJob(Action<LoadingResult> completion)
        {
            yield return new WaitForSeconds(1.5f);
            completion(LoadingResult.Ok());
        }
    }
}
