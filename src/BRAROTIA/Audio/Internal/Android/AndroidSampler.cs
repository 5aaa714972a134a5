/*
 * Maps string sample ids onto the native sampler's integer indexes: an id's position in
 * _loadedSampleIds is the index passed to native calls. Loading runs as a coroutine on the
 * supplied MonoBehaviour. It collects internal resource paths (with ".opus" added) and external
 * disk paths, extracts them, waits for the job, then loads the paths natively and records the ids
 * in the same order. Native start and stop callbacks are queued by a dispatcher component and
 * replayed in its Update, where each index is turned back into an id before the public events
 * fire.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRAROTIA.Audio.Internal.Android.Mgae;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android
{
    public class AndroidSampler : SamplerUnit
    {
        #region Helper classes

        // This is a single instance to monitor Android sampler
        // It is in charge of piping android events to Unity thread
        private class UnityDispatcher : MonoBehaviour
        {
            /// <summary>
            /// Each message packs its type and sample index into one int as base plus index. For
            /// example, sample 5 stopping becomes 30000005 and starting becomes 20000005, so
            /// indexes must stay below 10000000 or a start would be decoded as a stop.
            /// </summary>
            private const int MessageTypeSampleStopped = 30000000;
            private const int MessageTypeSampleStarted = 20000000;
            private AndroidSampler _androidSampler;
            private readonly Queue<int> _messages = new Queue<int>();

            public void SetAndroidSampler(AndroidSampler androidSampler)
            {
                _androidSampler = androidSampler;
            }

            /// <summary>
            /// The stop base is checked first because it is the larger one; a value below both
            /// bases matches neither check and is dropped.
            /// </summary>
            private void Update()
            {
                // The same lock guards both enqueue methods, because callbacks may come from a
                // thread other than the one running Update; the handlers also run while the lock
                // is held.
                lock (_messages)
                {
                    while (_messages.Count > 0)
                    {
                        var message = _messages.Dequeue();
                        if (message >= MessageTypeSampleStopped)
                        {
                            var sampleIndex = message - MessageTypeSampleStopped;
                            _androidSampler.SamplerUnitOnSampleStopped(sampleIndex);
                            continue;
                        }

                        if (message >= MessageTypeSampleStarted)
                        {
                            var sampleIndex = message - MessageTypeSampleStarted;
                            _androidSampler.SamplerUnitOnSampleStarted(sampleIndex);
                        }
                    }
                }
            }

            public void SamplerUnitOnSampleStopped(int sampleIndex)
            {
                lock (_messages)
                {
                    _messages.Enqueue(MessageTypeSampleStopped + sampleIndex);
                }
            }

            public void SamplerUnitOnSampleStarted(int sampleIndex)
            {
                lock (_messages)
                {
                    _messages.Enqueue(MessageTypeSampleStarted + sampleIndex);
                }
            }
        }

        #endregion

        #region Volatile fields

        private readonly MonoBehaviour _monoBehaviour;
        private readonly BRAROTIA.Audio.Internal.Android.Mgae.SamplerUnit _samplerUnit;
        private readonly List<string> _loadedSampleIds;
        private UnityDispatcher _androidSamplerDispatcher;

        #endregion

        public event Action<string> SampleStarted;
        public event Action<string> SampleStopped;

        public AndroidSampler(MonoBehaviour monoBehaviour, BRAROTIA.Audio.Internal.Android.Mgae.SamplerUnit samplerUnit)
        {
            _monoBehaviour = monoBehaviour;
            _samplerUnit = samplerUnit;
            _loadedSampleIds = new List<string>();
            // A new dispatcher GameObject is made for each sampler and parented under the supplied
            // MonoBehaviour, so it is destroyed along with that object.
            var go = new GameObject(name: "AndroidSamplerUnityDispatcher");
            var androidSamplerDispatcher = go.AddComponent<UnityDispatcher>();
            androidSamplerDispatcher.SetAndroidSampler(this);
            go.transform.parent = monoBehaviour.transform;

            // Native callbacks go to the dispatcher queue rather than to this sampler, so
            // SampleStarted and SampleStopped are raised only from the dispatcher's Update.
            samplerUnit.SampleStarted += androidSamplerDispatcher.SamplerUnitOnSampleStarted;
            samplerUnit.SampleStopped += androidSamplerDispatcher.SamplerUnitOnSampleStopped;
        }

        public void Load(SamplerConfiguration configuration, Action<LoadingResult> completion)
        {
            _monoBehaviour.StartCoroutine(LoadJob(configuration, completion));
        }
        
        public void Start(string sampleId)
        {
            // An id that is not loaded resolves to -1 through IndexOf, and that value is passed on
            // to the native call.
            var sampleIndex = GetSampleIndex(sampleId);
            _samplerUnit.PlaySample(sampleIndex);
        }

        public void Stop(string sampleId)
        {
            var sampleIndex = GetSampleIndex(sampleId);
            _samplerUnit.StopSample(sampleIndex);
        }

        public float GetTotalTime(string sampleId)
        {
            var sampleIndex = GetSampleIndex(sampleId);
            return _samplerUnit.GetDuration(sampleIndex);
        }

        public void StopAll()
        {
            // Stops indexes 0 to count-1, which covers every currently loaded id.
            var nbOfLoadedSamples = _loadedSampleIds.Count;
            for (var index = 0; index < nbOfLoadedSamples; index++)
            {
                _samplerUnit.StopSample(index);
            }
        }

        private int GetSampleIndex(string sampleId)
        {
            // IndexOf returns the first match, so if an id appears twice, only its first index can
            // be reached by id.
            return _loadedSampleIds.IndexOf(sampleId);
        }

        private string GetSampleId(int sampleIndex)
        {
            if (sampleIndex < 0 || sampleIndex >= _loadedSampleIds.Count)
            {
                throw new IndexOutOfRangeException(
                    "Index must be in range [0; " + _loadedSampleIds.Count + "[ Found: " + sampleIndex
                );
            }

            return _loadedSampleIds[sampleIndex];
        }

        private IEnumerator LoadJob(
            SamplerConfiguration samplerConfiguration,
            Action<LoadingResult> completion
        )
        {
            // Cleared at the start, so during loading and after a failure no id resolves and
            // events for old indexes are dropped.
            _loadedSampleIds.Clear();

            var resourcePaths = new List<string>();
            var diskPaths = new List<string>();
            var internalSamples = samplerConfiguration.GetInternalSamples();
            var externalSamples = samplerConfiguration.GetExternalSamples();

            // Ids and paths go in the same order, all internal samples first and then all external
            // ones. For example, internal {kick: drums/kick} and external {vox: /sdcard/v.wav}
            // give ids [kick, vox], so Start("vox") plays index 1.
            var newSampleIds = new List<string>();
            var samplePathHolder = new SamplePathHolder();
            foreach (var sample in internalSamples)
            {
                var sampleId = sample.Key;
                var sampleFile = sample.Value + ".opus";
                resourcePaths.Add(sampleFile);

                newSampleIds.Add(sampleId);
                samplePathHolder.AddResourcePath(sampleFile);
            }

            foreach (var sample in externalSamples)
            {
                var sampleId = sample.Key;
                var sampleFile = sample.Value;
                diskPaths.Add(sampleFile);

                newSampleIds.Add(sampleId);
                samplePathHolder.AddDiskPath(sampleFile);
            }
            
            var extractorSampler = new ExtractorImpl();
            var requestSampler = extractorSampler.CreateRequestForSamplerFiles(resourcePaths, diskPaths);
            extractorSampler.RemoveUnusedFiles(requestSampler);
            var jobSampler = extractorSampler.Extract(requestSampler);
            // WaitUntil checks the status once per frame until the job leaves InProgress.
            yield return new WaitUntil(() => jobSampler.GetStatus() != ExtractorStatus.InProgress);
            // Only Error fails the load here; any other status after InProgress goes on to the
            // native load.
            if (jobSampler.GetStatus() == ExtractorStatus.Error)
            {
                completion(LoadingResult.Error("Extraction failed"));
                yield break;
            }
            
            // Load paths config for sampler
            _samplerUnit.Load(samplePathHolder);
            // Ids are recorded only after the native load, so lookups and queued events resolve
            // only once loading has succeeded.
            _loadedSampleIds.AddRange(newSampleIds);
            
            // Job is completely done
            completion(LoadingResult.Ok());
        }

        /// <summary>
        /// Dropped if the native index has no loaded id.
        /// </summary>
        private void SamplerUnitOnSampleStopped(int sampleIndex)
        {
            // Only the upper bound is checked here; GetSampleId still throws for a negative index.
            if (sampleIndex >= _loadedSampleIds.Count) return;
            var sampleId = GetSampleId(sampleIndex);
            SampleStopped?.Invoke(sampleId);
        }

        private void SamplerUnitOnSampleStarted(int sampleIndex)
        {
            if (sampleIndex >= _loadedSampleIds.Count) return;
            var sampleId = GetSampleId(sampleIndex);
            SampleStarted?.Invoke(sampleId);
        }
    }
}
