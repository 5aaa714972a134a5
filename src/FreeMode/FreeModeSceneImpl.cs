/*
 * Shows or hides the free-play scene. Once it has appeared, it waits for the shared audio engine,
 * gives the strings a default six-chord list and starts touch detection. Disappearing stops
 * detection.
 */
using System.Collections;
using System.Collections.Generic;
using GuitarApplication;
using UnityEngine;


namespace FreeMode
{
    public class FreeModeSceneImpl : MonoBehaviour, FreeModeScene
    {
		public GuitarStrings guitarStrings = null;

		public void SetVisible(bool visible)
        {
			gameObject.SetActive(visible);
		}

        public void OnDidAppear()
        {
			StartCoroutine (OnRouteDidAppearRoutine ());
		}

        public void OnWillDisappear()
        {
			guitarStrings.StopTouchDetecting ();
		}

		IEnumerator OnRouteDidAppearRoutine()
		{
			ApplicationGraph applicationGraph = GuitarApplication.ApplicationGraph.Get();

			// Polled every frame; the string setup waits until the application graph has built the
			// audio engine.
			yield return new WaitUntil (() => { return applicationGraph.musicGamingAudioEngine != null; });

			guitarStrings.SetupChordProvider (SelectedChordsList.DefaultList (6));
			guitarStrings.StartTouchDetecting ();
		}
    }
}
