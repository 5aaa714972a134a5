/*
 * Plays named audio samples in Unity by giving each sample id its own AudioSource component on the
 * host MonoBehaviour's GameObject. Load tears down the current sources, builds new ones from the
 * configuration's internal (Resources) and external (disk) entries, then reports success through a
 * coroutine after a fixed 1.5 second delay. Clips are cached by sample id across loads, so a later
 * configuration that reuses an id gets the cached clip even if its path differs. Start and Stop
 * raise SampleStarted and SampleStopped. A coroutine scheduled for the clip length raises
 * SampleStopped when playback runs out on its own, and any earlier stop or restart cancels it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WaitForSeconds = UnityEngine.WaitForSeconds;

namespace BRAROTIA.Audio.Internal.UnityEngine
{
    /// <summary>
    /// Unity implementation for the Sampler Unit.
    /// </summary>
    internal class UnityEngineSamplerUnit : SamplerUnit
    {
        /// <summary>
        /// Hosts the coroutines and the GameObject that the AudioSource components are added to.
        /// </summary>
        private readonly MonoBehaviour _monoBehaviour;
        /// <summary>
        /// One AudioSource per sample id from the latest Load; emptied by Load and StopAll.
        /// </summary>
        private readonly Dictionary<string, AudioSource> _loadedAudioSources;
        /// <summary>
        /// Clips keyed by sample id. They are kept for the object's lifetime and never cleared
        /// here, so they survive StopAll and reloading.
        /// </summary>
        private readonly Dictionary<string, AudioClip> _audioClipCache;
        /// <summary>
        /// Per sample id, the coroutine that will raise SampleStopped when the clip ends. There is
        /// at most one per id, since scheduling overwrites the entry and cancelling removes it.
        /// </summary>
        private readonly Dictionary<string, Coroutine> _pendingStopEventCoroutines;

        public event Action<string> SampleStarted;
        public event Action<string> SampleStopped;

        public UnityEngineSamplerUnit(MonoBehaviour monoBehaviour)
        {
            _monoBehaviour = monoBehaviour;
            
            _loadedAudioSources = new Dictionary<string, AudioSource>();
            _audioClipCache = new Dictionary<string, AudioClip>();
            _pendingStopEventCoroutines = new Dictionary<string, Coroutine>();
        }

        /// <summary>
        /// Teardown comes before loading because the same ids may be loaded again and the
        /// dictionary indexer overwrites entries. A missing internal or external sample throws
        /// ArgumentException synchronously, before completion is scheduled, and the samples loaded
        /// before it stay in place.
        /// </summary>
        public void Load(SamplerConfiguration configuration, Action<LoadingResult> completion)
        {
            // Stop and clear everything first
            foreach(KeyValuePair<string, AudioSource> pair in _loadedAudioSources)
            {
                var sampleId = pair.Key;
                var audioSource = pair.Value;
                // Raises SampleStopped for any source still playing and cancels its pending
                // end-of-clip coroutine; idle sources are skipped.
                StopSample(sampleId, audioSource);
                global::UnityEngine.Object.Destroy(audioSource);
            }
            _loadedAudioSources.Clear();

            var internalSamples = configuration.GetInternalSamples();
            LoadInternalSamples(internalSamples);
            
            var externalSamples = configuration.GetExternalSamples();
            LoadExternalSamples(externalSamples);
            
            // We don't really have an asynchronous job here. We just add a little delay to make it feel
            // like a real game setup.
            var job = FakeAsyncLoadingJob(completion);
            _monoBehaviour.StartCoroutine(job);
        }

        /// <summary>
        /// Restarting a playing sample raises SampleStopped and then SampleStarted, so listeners
        /// see each trigger as a separate play. An id absent from the latest Load throws
        /// ApplicationException.
        /// </summary>
        public void Start(string sampleId)
        {
            var audioSource = GetAudioSource(sampleId);
            
            // This ensures we reset the audio source
            StopSample(sampleId, audioSource);
            
            StartSample(sampleId, audioSource);
        }

        public void Stop(string sampleId)
        {
            var audioSource = GetAudioSource(sampleId);
            StopSample(sampleId, audioSource);
        }

        /// <summary>
        /// Length in seconds of the clip assigned at load; an unknown id throws like the other
        /// public calls.
        /// </summary>
        public float GetTotalTime(string sampleId)
        {
            var audioSource = GetAudioSource(sampleId);

            return audioSource.clip.length;
        }

        /// <summary>
        /// Sources are destroyed and forgotten, so after StopAll the ids are no longer loaded
        /// until the next Load.
        /// </summary>
        public void StopAll()
        {
            foreach(KeyValuePair<string, AudioSource> pair in _loadedAudioSources)
            {
                var sampleId = pair.Key;
                var audioSource = pair.Value;
                StopSample(sampleId, audioSource);
                global::UnityEngine.Object.Destroy(audioSource);
            }
            _loadedAudioSources.Clear();
        }

        /// <summary>
        /// The old end-of-clip coroutine is cancelled before a new one is scheduled for the full
        /// clip length. For example, a 2.5 s clip started at 0 s and restarted at 1 s reports its
        /// stop at 3.5 s, not at 2.5 s.
        /// </summary>
        private void StartSample(string sampleId, AudioSource audioSource)
        {
            CancelPendingStopEventCoroutine(sampleId);
            SchedulePendingStopEventCoroutine(sampleId, audioSource.clip.length);
            
            audioSource.Play();

            TriggerSampleStartedEvent(sampleId);
        }

        private void TriggerSampleStartedEvent(string sampleId)
        {
            SampleStarted?.Invoke(sampleId);
        }

        /// <summary>
        /// Only a playing source is stopped and reported, so Stop on an idle sample raises nothing,
        /// and its pending coroutine entry is left as it is.
        /// </summary>
        private void StopSample(string sampleId, AudioSource audioSource)
        {
            if (!audioSource.isPlaying)
            {
                // Stop event only if necessary or server won't count the retrigger correctly
                return;
            }
            
            CancelPendingStopEventCoroutine(sampleId);

            audioSource.Stop();

            TriggerSampleStoppedEvent(sampleId);
        }

        private void TriggerSampleStoppedEvent(string sampleId)
        {
            SampleStopped?.Invoke(sampleId);
        }

        /// <summary>
        /// Overwrites any existing entry for the id, so callers cancel the previous coroutine
        /// first, as StartSample does.
        /// </summary>
        private void SchedulePendingStopEventCoroutine(string sampleId, float duration)
        {
            var job = PendingStopEventJob(sampleId, duration);
            var pendingJob = _monoBehaviour.StartCoroutine(job);
            _pendingStopEventCoroutines[sampleId] = pendingJob;
        }

        private void CancelPendingStopEventCoroutine(string sampleId)
        {
            if (!_pendingStopEventCoroutines.ContainsKey(sampleId))
            {
                return;
            }

            var pendingJob = _pendingStopEventCoroutines[sampleId];
            _monoBehaviour.StopCoroutine(pendingJob);
            _pendingStopEventCoroutines.Remove(sampleId);
        }

        /// <summary>
        /// Removes its own entry before raising the event, so a later cancel for this id finds
        /// nothing to stop.
        /// </summary>
        private IEnumerator PendingStopEventJob(string sampleId, float duration)
        {
            yield return new WaitForSeconds(duration);

            _pendingStopEventCoroutines.Remove(sampleId);
            TriggerSampleStoppedEvent(sampleId);
        }

        /// <summary>
        /// Linear scan of the loaded sources by key; an id missing from the latest Load throws
        /// ApplicationException.
        /// </summary>
        private AudioSource GetAudioSource(string sampleId)
        {
            foreach(var kvp in _loadedAudioSources)
            {
                if (kvp.Key != sampleId)
                {
                    continue;
                }

                return kvp.Value;
            }
            
            throw new ApplicationException("No sample loaded for id: " + sampleId);
        }

        /// <summary>
        /// Each source is a new component on the host GameObject. playOnAwake is off, so the source
        /// stays silent until Start.
        /// </summary>
        private AudioSource CreateAudioSource()
        {
            var audioSource = _monoBehaviour.gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            return audioSource;
        }

        /// <summary>
        /// Internal samples map an id to a Resources path. The cache lookup is by id, so the path
        /// is only read when that id has no cached clip.
        /// </summary>
        private void LoadInternalSamples(IEnumerable<KeyValuePair<string, string>> internalSamples)
        {
            foreach (var pair in internalSamples)
            {
                var sampleId = pair.Key;
                var assetPath = pair.Value;
                
                var audioSource = CreateAudioSource();
                
                // Try to load from the In Memory Cache
                if (_audioClipCache.ContainsKey(sampleId))
                {
                    audioSource.clip = _audioClipCache[sampleId];
                }
                else // We need to really load the AudioClip
                {
                    // Resources.Load returns null for a missing asset, and the cast gives null for
                    // an asset that is not an AudioClip. Either case destroys the unused source
                    // and throws.
                    var audioClip = Resources.Load(assetPath) as AudioClip;
                    if (audioClip == null)
                    {
                        global::UnityEngine.Object.Destroy(audioSource);
                        throw new ArgumentException("Internal sample not found. Asset path: " + assetPath);
                    }
                    _audioClipCache[sampleId] = audioClip;
                    audioSource.clip = audioClip;
                }
                
                _loadedAudioSources[sampleId] = audioSource;
            }
        }

        private void LoadExternalSamples(IEnumerable<KeyValuePair<string, string>> externalSamples)
        {
            foreach (var pair in externalSamples)
            {
                var sampleId = pair.Key;
                var diskPath = pair.Value;
                
                var audioSource = CreateAudioSource();

                // Try to load from the In Memory Cache
                if (_audioClipCache.ContainsKey(sampleId))
                {
                    audioSource.clip = _audioClipCache[sampleId];
                }
                else // We need to really load the AudioClip
                {
                    var www = new WWW("file://" + diskPath);
                    // Waits on the main thread until the local file request is done; the clip is
                    // not streamed, so it outlives the request.
                    while (!www.isDone) { }
                    var audioClip = www.GetAudioClip(false, false, AudioType.MPEG);
                    if (audioClip == null)
                    {
                        www.Dispose();
                        global::UnityEngine.Object.Destroy(audioSource);
                        throw new ArgumentException("External sample not found. Disk path: " + diskPath);
                    }
                    
                    // The clip is named after the sample id, and LoadAudioData loads its sample
                    // data before the request is disposed.
                    audioClip.name = sampleId;
                    audioClip.LoadAudioData();
                    www.Dispose();
                    
                    _audioClipCache[sampleId] = audioClip;
                    audioSource.clip = audioClip;
                }
                
                _loadedAudioSources[sampleId] = audioSource;
            }
        }

        /// <summary>
        /// Completion always receives Ok once the delay passes; load failures surface instead as
        /// exceptions thrown by Load itself.
        /// </summary>
        private IEnumerator FakeAsyncLoadingJob(Action<LoadingResult> completion)
        {
            yield return new WaitForSeconds(1.5f);
            completion(LoadingResult.Ok());
        }
    }
}
