/*
 * Startup scene script: on Start it sends the ApplicationStart game event, shows the loader, then
 * loads the main scene asynchronously in a coroutine, which replaces the current scene.
 */
using System.Collections;
using BRAROTIA.GameEvent;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GuitarApplication
{
	public class ApplicationLauncher : MonoBehaviour
	{
		public GameEventSender gameEventSender;
		public Loader loader;

		private void Start()
		{
			gameEventSender.SendEvent(BRAROTIA.GameEvent.EventType.ApplicationStart, string.Empty);
			loader.SetDisplay(true);
			StartCoroutine(LaunchRoutine());
		}

		private IEnumerator LaunchRoutine()
		{
			yield return SceneManager.LoadSceneAsync(ApplicationConstant.MainSceneName);
		}
	}
}
