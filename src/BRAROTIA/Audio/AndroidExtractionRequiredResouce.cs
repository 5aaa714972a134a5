/*
 * A required resource that never asks to be loaded: NeedToBeLoaded always returns false, and Load
 * returns null instead of an enumerator.
 */
using System.Collections;
using System.Collections.Generic;
using BRAROTIA.Audio.Internal.Android.Mgae;
using BRAROTIA.Core.StartApplication;
using UnityEngine;
using UnityEngine.UI;

namespace BRAROTIA.Audio
{
    public class AndroidExtractionRequiredResouce : IRequiredResource
    {
        private const string AssetFolderToExtract = "game_audio/";
        
        private const string EffectsDirectory = "game_audio/SamplesBRAROTIA"; // game_audio/SamplesBRAROTIA/<sampleFilename>
        
        private readonly AndroidJavaObject _musicPlayerImpl;

        public AndroidExtractionRequiredResouce()
        {
        }

        public override bool NeedToBeLoaded()
        {
            return false;
        }

        /// <summary>
        /// Nothing here yields, so the null result must not be started or iterated as a coroutine.
        /// </summary>
        public override IEnumerator Load(Text statusText)
        {
            return null;
        }
    }
}
