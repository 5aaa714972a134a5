/*
 * Keeps a set of native sampler slots in step with a SamplerConfiguration and plays samples by id.
 * Load compares the requested ids with those already loaded and pushes unload tasks and load tasks
 * onto two stacks. It then runs them one at a time: each task calls native code, and the next task
 * starts only when the native side answers through NotifyUnloadCompleted or NotifyLoadCompleted.
 * All unloads finish before any load begins, and the caller's completion fires once, at the end of
 * the chain. Ids map to native slot numbers through _idToNativeIndexMap, bounded by the sample
 * count given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace BRAROTIA.Audio.Internal.iOS {
    using JetBrains.Annotations;

    using Internal;

    public class IOSSamplerUnit : SamplerUnit {
        [DllImport("__Internal", EntryPoint = "startSamplerObservation")]
        static extern void startSamplerObservation();

        [DllImport("__Internal", EntryPoint = "sampler_loadInternal")]
        static extern void sampler_loadInternal(int samplerIndex, string cRelativeBundlePath);

        [DllImport("__Internal", EntryPoint = "sampler_loadExternal")]
        static extern void sampler_loadExternal(int samplerIndex, string cFileUrl);
        
        [DllImport("__Internal", EntryPoint = "sampler_unload")]
        static extern void sampler_unload(int samplerIndex);

        [DllImport("__Internal", EntryPoint = "sampler_start")]
        static extern void sampler_start(int samplerIndex);
        
        [DllImport("__Internal", EntryPoint = "sampler_stop")]
        static extern void sampler_stop(int samplerIndex);
        
        [DllImport("__Internal", EntryPoint = "sampler_getTotalTime")]
        static extern float sampler_getTotalTime(int samplerIndex);

        [DllImport("__Internal", EntryPoint = "sampler_stopAll")]
        static extern void sampler_stopAll();


        public event Action<string> SampleStarted;

        public event Action<string> SampleStopped;

        /// <summary>
        /// A requested sample: its id, whether path names a bundled file or a disk file, and the
        /// native slot it occupies, which is -1 until a load assigns one.
        /// </summary>
        private class Sample {
            public enum Source { local, external }
            public readonly string id;
            public readonly Source source;
            public readonly string path;
            public Sample(string id, Source source, string path) {
                this.id = id;
                this.source = source;
                this.path = path;
                nativeIndex = -1;
            }
            public int nativeIndex { get; private set; }

            public void SetNativeIndex(int nativeIndex) {
                this.nativeIndex = nativeIndex;
            }
        }

        /// <summary>
        /// Pairs a sample with Load or Unload so that the stacks can hold both kinds of work and
        /// run the top task later.
        /// </summary>
        private class SampleTask {
            public Sample sample;
            public Action<Sample> job;

            public SampleTask(Sample sample, Action<Sample> job) {
                this.sample = sample;
                this.job = job;
            }

            public void execute() {
                job(sample);
            }
        }


        /// <summary>
        /// Samples whose native load succeeded, keyed by id; an id enters only in
        /// NotifyLoadCompleted and leaves only in NotifyUnloadCompleted.
        /// </summary>
        private Dictionary<string, Sample> _samplesMap;
        
        /// <summary>
        /// Pending loads; the top task is the one the native side is working on, and it is popped
        /// when its completion arrives.
        /// </summary>
        private Stack<SampleTask> _loadingStack;

        private Stack<SampleTask> _unloadingStack;
    
        /// <summary>
        /// Slot reservations: an id is added when its load starts, before the native call, and
        /// removed when an unload or a failed load happens, so a slot can be held by a sample that
        /// is not yet in _samplesMap.
        /// </summary>
        private Dictionary<string, int> _idToNativeIndexMap;

        private int _maxSamples;

        /// <summary>
        /// The caller's completion for the running chain; null when no chain is waiting.
        /// </summary>
        private Action<LoadingResult> _pendingLoadCompletion;

        public IOSSamplerUnit(int nbSamples) {
            _maxSamples = nbSamples;
            _samplesMap = new Dictionary<string, Sample>();
            _idToNativeIndexMap = new Dictionary<string, int>();
            _unloadingStack = new Stack<SampleTask>();
            _loadingStack = new Stack<SampleTask>();
            
            // start iOS notification observation
            startSamplerObservation();
        }

        public void Load(SamplerConfiguration configuration, Action<LoadingResult> completion) {
            // Non-empty stacks mean a chain is still running; the new request is refused at once
            // rather than queued.
            if (_loadingStack.Count != 0 || _unloadingStack.Count != 0) {
                completion(LoadingResult.AlreadyLoadingError(string.Empty));
                return;
            }

            // Internal samples get .mp3 appended, as IOSPlayer does for internal files; external
            // ones keep their path as given.
            var internalOrigSamples = configuration.GetInternalSamples()
                .Select(kv => new Sample(kv.Key, Sample.Source.local, kv.Value + ".mp3"));

            var externalOrigSamples = configuration.GetExternalSamples()
                .Select(kv => new Sample(kv.Key, Sample.Source.external, kv.Value));

            // origSamples is lazy, so each enumeration below builds fresh Sample objects; the ones
            // pushed onto the loading stack are the ones later stored in _samplesMap.
            var origSamples = internalOrigSamples.Concat(externalOrigSamples);

            // removing to unload
            var diffSamplesToUnload = _samplesMap
                .Where(kv => !origSamples.Any(c => c.id == kv.Key))
                .Select(kv => kv.Value);

            var unloadingStackContent = diffSamplesToUnload.Select(c => new SampleTask(c, Unload));


            // samples to load
            var samplesToLoad = origSamples.Where(c => !_samplesMap.ContainsKey(c.id));
            // Only ids are compared, so a sample already loaded under the same id is kept even if
            // its path changed.
            var loadingStackContent = samplesToLoad.Select(c=> new SampleTask(c , Load));


            // Pushing reverses the order: with ids to load enumerated as a, b, c, c sits on top
            // and is loaded first.
            FillStack(_unloadingStack, unloadingStackContent);
            FillStack(_loadingStack, loadingStackContent);

            // Only the top task is started; the matching native callback pops it and starts the
            // next one, so at most one native load or unload is in flight.
            if (_unloadingStack.Count > 0) {
                _pendingLoadCompletion = completion;
                _unloadingStack.Peek().execute();
            } else if (_loadingStack.Count > 0) {
                _pendingLoadCompletion = completion;
                _loadingStack.Peek().execute();
            } else {
                // With nothing to change, the completion runs synchronously, before Load returns.
                completion(LoadingResult.Ok());
            }
        }

        public void Start(string sampleId) {
            // Checks the loaded set, so a sample whose slot is reserved but whose load has not
            // completed is refused.
            if (_samplesMap.Any(c=>c.Value.id == sampleId) == false) {
                throw new Exception("try to start a sample not loaded");
            }
            sampler_start(GetNativeIndex(sampleId));
        }

        /// <summary>
        /// Unlike Start there is no loaded check here; an id with no slot makes the dictionary
        /// lookup throw KeyNotFoundException.
        /// </summary>
        public void Stop(string sampleId) {
            sampler_stop(GetNativeIndex(sampleId));
        }

        public float GetTotalTime(string sampleId) {
           return sampler_getTotalTime(GetNativeIndex(sampleId));
        }

        public void StopAll() {
            sampler_stopAll();
        }

        /// <summary>
        /// Reserves the slot first so that the native call receives it; the sample can be started
        /// only after NotifyLoadCompleted reports success.
        /// </summary>
        private void Load(Sample sample) {
            //create native index
            sample.SetNativeIndex(GenerateNativeIndex(sample.id));
            switch (sample.source) {
                case Sample.Source.local:
                    sampler_loadInternal(sample.nativeIndex, sample.path);
                    break;
                case Sample.Source.external:
                    sampler_loadExternal(sample.nativeIndex, "file://" + sample.path);
                    break;
            }
        }

        /// <summary>
        /// The slot is freed before the native unload, so a load later in the same chain may reuse
        /// it; sample.nativeIndex still holds the old number for the native call.
        /// </summary>
        private void Unload(Sample sample) {
            // release native index
            ReleaseSampleId(sample.id);
            sampler_unload(sample.nativeIndex);
        }

        /// <summary>
        /// Returns the existing slot for the id, or the lowest free one. With 4 slots and 0, 1 and
        /// 3 taken, the result is 2. When all slots are used it empties the loading stack, so later
        /// loads are not refused as already loading, and throws.
        /// </summary>
        int GenerateNativeIndex(string id) {
            // if already created index for this id
            if (_idToNativeIndexMap.ContainsKey(id)) {
                return _idToNativeIndexMap[id];
            }

            for (int i = 0; i < _maxSamples; i++) {
                if (_idToNativeIndexMap.ContainsValue(i) == false) {
                    _idToNativeIndexMap[id] = i;
                    return i;
                }
            }
            _loadingStack.Clear();
            throw new Exception("Unable to find an available native for the id: " + id);
        }

        int GetNativeIndex(string id) {
            return _idToNativeIndexMap[id];
        }

        /// <summary>
        /// Reverse lookup by value, scanning the map; First throws InvalidOperationException when
        /// no id holds that slot.
        /// </summary>
        string GetSampleIdFromNativeIndex(int nativeIndex) {
            return _idToNativeIndexMap.First(c => c.Value == nativeIndex).Key;
        }

        /// <summary>
        /// Removing an id that is absent is a no-op, so releasing twice has no effect.
        /// </summary>
        void ReleaseSampleId(string id) {
            if (_idToNativeIndexMap.ContainsKey(id)) {
                _idToNativeIndexMap.Remove(id);
            }
        }

        // native callbacks
        public void NotifyLoadCompleted(int sampleIndex, LoadingResult result) {
            // removed the last loaded item
            var lastLoadTask  = _loadingStack.Pop();
            
            // add to samples map; a failed load frees its slot and ends the chain with its result
            var sample = lastLoadTask.sample;
            if (result.IsSuccess()) {
                _samplesMap[sample.id] = sample;
            } else {
                ReleaseSampleId(sample.id);
                _loadingStack.Clear();
            }

            // An empty stack here means either that every load finished or that a failure cleared
            // the rest; in both cases the completion receives this last result, so success is
            // reported only when the final load succeeded.
            if (_loadingStack.Count == 0) {
                if (_pendingLoadCompletion != null) {
                    var completion = _pendingLoadCompletion;
                    _pendingLoadCompletion = null;
                    completion(result);
                }
            } else {
                // Starts the next load; the chain moves forward only through native callbacks.
                _loadingStack.Peek().execute();
            }
        }

        // native callbacks
        public void NotifyUnloadCompleted(int sampleIndex, bool success) {
            // removed the last unloaded item
            var lastUnloadTask = _unloadingStack.Pop();
            
            var sample = lastUnloadTask.sample;
            // The id leaves the loaded set whether or not the native unload succeeded.
            _samplesMap.Remove(sample.id);

             // After the last unload, the load phase starts if any loads were queued; otherwise
             // the chain ends with Ok, because unloads carry no failure result.
             if (_unloadingStack.Count == 0) {
                 if (_loadingStack.Count > 0) {
                     _loadingStack.Peek().execute();            
                 } else if (_pendingLoadCompletion != null) {
                     var completion = _pendingLoadCompletion;
                     _pendingLoadCompletion = null;
                     completion(LoadingResult.Ok());
                 }
            } else {
                 _unloadingStack.Peek().execute();
            }
        }

        // native callbacks
        public void NotifySamplerStarted(int sampleIndex) {
            // Translates the native slot back to its id before raising the event.
            if (SampleStarted != null) {
                SampleStarted(GetSampleIdFromNativeIndex(sampleIndex));
            }
        }

        // native callbacks
        public void NotifySamplerStopped(int sampleIndex) {
            if (SampleStopped != null) {
                SampleStopped(GetSampleIdFromNativeIndex(sampleIndex));
            }
        }

        // utils method
        static void FillStack<T>(Stack<T> stack, IEnumerable<T> source) {
            foreach(var item in source) {
                stack.Push(item);
            }
        }
    }
}
