/*
 * Forwards note, pedal and stop calls to the native synth unit by track, and loads an instrument
 * from a directory that holds instrument_config.json. The native unit builds the config as
 * internal (resource) or external (disk). A coroutine on the supplied MonoBehaviour then extracts
 * the note files that config lists and loads it natively only when extraction ends in Success. The
 * track count is also kept here so that StopAllNotes knows how many tracks to loop over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BRAROTIA.Audio.Internal.Android.Mgae;
using UnityEngine;

namespace BRAROTIA.Audio.Internal.Android
{
    public class AndroidSamplingSynthUnit : SamplingSynthUnit
    {
        private readonly MonoBehaviour _monoBehaviour;
        private readonly BRAROTIA.Audio.Internal.Android.Mgae.SamplingSynthUnit _samplingSynthUnit;
        /// <summary>
        /// Must match the native track count, because StopAllNotes loops over this number and never
        /// asks the native side; SetNumberTracks keeps the two in step.
        /// </summary>
        private int _numberOfTracks;

        public AndroidSamplingSynthUnit(
            MonoBehaviour monoBehaviour,
            int initialNumberOfTracks,
            BRAROTIA.Audio.Internal.Android.Mgae.SamplingSynthUnit samplingSynthUnit
        )
        {
            _monoBehaviour = monoBehaviour;
            _samplingSynthUnit = samplingSynthUnit;
            _numberOfTracks = initialNumberOfTracks;
        }
        
        public void LoadExternal(string diskDirectoryPath, Action<LoadingResult> completion)
        {
            // The file name is added with a plain slash, so "/data/piano" becomes
            // "/data/piano/instrument_config.json", and a trailing slash in the input would give a
            // double slash.
            var instrumentConfigPath = diskDirectoryPath + "/instrument_config.json";
            var instrumentConfig =
                _samplingSynthUnit.CreateExternalInstrument(instrumentConfigPath);
            _monoBehaviour.StartCoroutine(LoadInstrument(instrumentConfig, completion));
        }

        public void LoadInternal(string resourceDirectoryPath, Action<LoadingResult> completion)
        {
            var instrumentConfigPath = resourceDirectoryPath + "/instrument_config.json";
            var instrumentConfig =
                _samplingSynthUnit.CreateInternalInstrument(instrumentConfigPath);
            _monoBehaviour.StartCoroutine(LoadInstrument(instrumentConfig, completion));
        }

        #region Methods

        public void NoteOn(int trackIndex, int noteNumber, int velocity)
        {
            _samplingSynthUnit.PlayNote(trackIndex, noteNumber, velocity);
        }

        public void NoteOff(int trackIndex, int noteNumber)
        {
            _samplingSynthUnit.StopNote(trackIndex, noteNumber);
        }

        public void PedalOn(int trackIndex)
        {
            _samplingSynthUnit.SetPedalStatus(trackIndex, true);
        }

        public void PedalOff(int trackIndex)
        {
            _samplingSynthUnit.SetPedalStatus(trackIndex, false);
        }

        public void StopAllNotes(bool clearAudio)
        {
            // Stops tracks 0 to _numberOfTracks-1, one native call for each track.
            for (var trackIndex = 0; trackIndex < _numberOfTracks; trackIndex++)
            {
                _samplingSynthUnit.StopAllNotes(trackIndex);
            }
        }

        public void SetNumberTracks(int nbTracks)
        {
            // The local count is updated together with the native count so that later StopAllNotes
            // calls cover the new number of tracks.
            _numberOfTracks = nbTracks;
            _samplingSynthUnit.SetNumberOfTracks(nbTracks);
        }

        #endregion

        #region Private Methods

        private IEnumerator LoadInstrument(BRAROTIA.Audio.Internal.Android.Mgae.InstrumentConfig instrumentConfig,
            Action<LoadingResult> completion)
        {
            bool isInternalInstrument = instrumentConfig.IsInternalInstrument();
            string[] noteFilePaths = instrumentConfig.GetNoteFilePaths();

            var noteFilePathsList = noteFilePaths.ToList();
            // All note files go into one of the two lists, chosen by the config's internal flag;
            // the other list is empty.
            var resourceFiles = isInternalInstrument ? noteFilePathsList : new List<string>();
            var diskFiles = isInternalInstrument ? new List<string>() : noteFilePathsList;

            var extractor = new ExtractorImpl();
            var request = extractor.CreateRequestForSamplingSynthFiles(resourceFiles, diskFiles);
            extractor.RemoveUnusedFiles(request);
            var job = extractor.Extract(request);
            yield return new WaitUntil(() => job.GetStatus() != ExtractorStatus.InProgress);
            var status = job.GetStatus();
            // Any status other than Success fails the load.
            if (status != ExtractorStatus.Success)
            {
                completion(LoadingResult.Error("Extraction failed"));
                yield break;
            }

            // The native load runs only after a successful extraction, and completion is called
            // exactly once on each path.
            _samplingSynthUnit.Load(instrumentConfig);
            completion(LoadingResult.Ok());
        }

        #endregion
    }
}
