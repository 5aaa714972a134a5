/*
 * Keeps, per track index, a fixed number of AudioSource components on the host GameObject and
 * hands them out by note number. A source stays tagged with the last note it was given, so asking
 * again for that note on that track returns the same source whether or not it is still playing.
 * Otherwise an idle source on the track is retagged. SetNumberTracks grows or shrinks the pool at
 * the highest indexes, and Reset destroys every source and rebuilds the pool for the current track
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.UnityEngine
{
    /// <summary>
    /// Manage a pool of audio sources for a Unity Engine concrete sampling synth unit.
    /// </summary>
    public class UnityEngineSamplingSynthAudioSourcePool
    {
        private readonly MonoBehaviour _monoBehaviour;
        private int _nbTracks;
        private readonly int _maxSimultaneousNotes;
        
        /// <summary>
        /// Maps each track index to a list of exactly maxSimultaneousNotes pairs; keys run from 0
        /// to the track count minus one.
        /// </summary>
        private readonly Dictionary<int, List<AudioSourceNoteNumberPair>> _pool;

        /// <summary>
        /// NoteNumber is -1 until the source is first handed out, then holds the last note assigned
        /// to it.
        /// </summary>
        private class AudioSourceNoteNumberPair
        {
            public int NoteNumber;
            public AudioSource AudioSource;

            public AudioSourceNoteNumberPair(int noteNumber, AudioSource audioSource)
            {
                NoteNumber = noteNumber;
                AudioSource = audioSource;
            }
        }
        
        public UnityEngineSamplingSynthAudioSourcePool(MonoBehaviour monoBehaviour, int nbTracks, int maxSimultaneousNotes)
        {
            _pool = new Dictionary<int, List<AudioSourceNoteNumberPair>>();
            
            _monoBehaviour = monoBehaviour;
            _nbTracks = nbTracks;
            _maxSimultaneousNotes = maxSimultaneousNotes;
            
            Prepare();
        }
        
        public AudioSource GetAudioSource(int trackIndex, int noteNumber)
        {
            // Looks first for a source already tagged with this note, so NoteOn and NoteOff for
            // one note reach the same source. An unknown track index throws KeyNotFoundException
            // from the dictionary indexer.
            var pair = _pool[trackIndex].Find(element => element.NoteNumber == noteNumber);
            if (pair != null)
            {
                return pair.AudioSource;
            }

            var emptyPair = GetAnIdleAudioSource(trackIndex);
            emptyPair.NoteNumber = noteNumber;
            return emptyPair.AudioSource;
        }

        public void StopAllAudioSources()
        {
            foreach(var audioSourceNoteNumberPair in _pool.Values.SelectMany(list => list))
            {
                if (audioSourceNoteNumberPair.AudioSource.isPlaying)
                {
                    audioSourceNoteNumberPair.AudioSource.Stop();
                }
            }
        }
        
        /// <summary>
        /// Example with 2 tracks: SetNumberTracks(4) loops i = 1..2 and adds keys 2 and 3. Going
        /// back to 2 then loops i = 1..2 and removes keys 3 and 2. An equal count changes nothing.
        /// </summary>
        public void SetNumberTracks(int nbTracks)
        {
            const int firstNewTrackIndex = 1;
            
            if (nbTracks > _nbTracks)
            {
                var nbTracksToAdd = nbTracks - _nbTracks;
                for (var i = firstNewTrackIndex; i <= nbTracksToAdd; ++i)
                {
                    var audioSourcesForTrackList = GenerateTrackAudioSourceList();
                    _pool.Add(_nbTracks + i - 1, audioSourcesForTrackList);
                }
            }
            else if (nbTracks < _nbTracks)
            {
                var nbTracksToRemove = _nbTracks - nbTracks;
                for (var i = firstNewTrackIndex; i <= nbTracksToRemove; ++i)
                {
                    var audioSourceList = _pool[_nbTracks - i];
                    foreach(var audioSourceNoteNumberPair in audioSourceList)
                    {
                        global::UnityEngine.Object.Destroy(audioSourceNoteNumberPair.AudioSource);
                    }
                    audioSourceList.Clear();
                    _pool.Remove(_nbTracks - i);
                }
            }
            
            _nbTracks = nbTracks;
        }

        public void Reset()
        {
           foreach(var list in _pool.Values)
           {
                foreach(var audioSourceNoteNumberPair in list)
                {
                    global::UnityEngine.Object.Destroy(audioSourceNoteNumberPair.AudioSource);
                }
                list.Clear();
           }
           _pool.Clear();
           
           Prepare();
        }
        
        /// <summary>
        /// Returns the first non-playing pair in list order, which may still be tagged with another
        /// note; throws when every source on the track is playing.
        /// </summary>
        private AudioSourceNoteNumberPair GetAnIdleAudioSource(int trackIndex)
        {
            var idlePair = _pool[trackIndex].Find(pair => !pair.AudioSource.isPlaying);
            if (idlePair == null)
            {
                throw new Exception("UnityEngineSamplingSynthAudioSourcePool: no more audio source available. Please increase `maxSimultaneousNotes` at init.");
            }
            
            return idlePair;
        }
        
        /// <summary>
        /// Does nothing when any track exists, so it only fills an empty pool, as after
        /// construction or after the Clear in Reset.
        /// </summary>
        private void Prepare()
        {
            var isAlreadyPrepared = _pool.Keys.Count() > 0;
            if (isAlreadyPrepared)
            {
                return;
            }
            
            for (var trackIndex = 0; trackIndex < _nbTracks; ++trackIndex)
            {
                var audioSourcesForTrackList = GenerateTrackAudioSourceList();
                _pool.Add(trackIndex, audioSourcesForTrackList);
            }
        }

        /// <summary>
        /// One component per allowed simultaneous note, each starting untagged and with playOnAwake
        /// off.
        /// </summary>
        private List<AudioSourceNoteNumberPair> GenerateTrackAudioSourceList()
        {
            var audioSourcesForTrackList = new List<AudioSourceNoteNumberPair>();
            for (var audioSourceIndex = 0; audioSourceIndex < _maxSimultaneousNotes; ++audioSourceIndex)
            {
                var audioSource = _monoBehaviour.gameObject.AddComponent<AudioSource>();
                audioSource.playOnAwake = false;
                var pair = new AudioSourceNoteNumberPair(-1, audioSource);
                        
                audioSourcesForTrackList.Add(pair);
            }
            return audioSourcesForTrackList;
        }
    }
}
