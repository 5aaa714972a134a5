/*
 * Gathers two asynchronous results before the launch continues: the intro carousel experiment's
 * variation, mapped to a carousel resource kind, and the weekly featured track request. Each fetch
 * callback only sets its own flag. A coroutine on the supplied MonoBehaviour polls both flags
 * every 0.2 seconds, then passes the resource kind and the variation to the caller's callback. The
 * featured track itself is not kept; only its arrival is awaited.
 */
using System;
using System.Collections;
using ABTest;
using AssetBundles;
using Config;
using UnityEngine;
using Utils;

namespace LaunchFlow {
	public interface IIntroCarouselRemoteConfiguration {
		void Fetch(Action<IntroCarouselRessourceKind, IVariation> callback);
	}

	public class IntroCarouselRemoteConfiguration : IIntroCarouselRemoteConfiguration {
		private readonly IABTestProxy _ABTestProxy;
		private readonly MonoBehaviour _coroutineLauncher;
		private readonly WeeklyFeaturedTrackManager _weeklyFeaturedTrackManager;

		private Action _callback;
		private IVariation _variation;

		private IntroCarouselRessourceKind _resourceKind;

		private bool _didReceiveVariation;
		private bool _didReceiveWeeklyFeaturedTrack;


		public IntroCarouselRemoteConfiguration(
			IABTestProxy ABTestProxy,
			MonoBehaviour coroutineLauncher,
			WeeklyFeaturedTrackManager weeklyFeaturedTrackManager
		)
		{
			Precondition.CheckNotNull(ABTestProxy);
			Precondition.CheckNotNull(coroutineLauncher);
			Precondition.CheckNotNull(weeklyFeaturedTrackManager);

			_weeklyFeaturedTrackManager = weeklyFeaturedTrackManager;
			_coroutineLauncher = coroutineLauncher;
			_ABTestProxy = ABTestProxy;

			_didReceiveVariation = false;
			_didReceiveWeeklyFeaturedTrack = false;
		}

		public void Fetch(Action<IntroCarouselRessourceKind, IVariation> callback) {
			FetchVariation();
			FetchWeeklyFeaturedTrack();
			// If either fetch callback never fires, the coroutine keeps polling and the caller's
			// callback is never invoked.
			_coroutineLauncher.StartCoroutine(WaitForFetchesToComplete(callback));
		}

		private void FetchVariation() {
			IABTest abTest = _ABTestProxy.GetABTestForKey(ABTest.Constantes.IntroCarousel.ABTestCarouselKey_Android);

			abTest.FetchVariation((sender, variation) => {
				_variation = variation;

				switch (variation.GetKey()) {

					case ABTest.Constantes.IntroCarousel.VariationControlKey_Android:
					case "failed_default_choice":
					// Any other key, such as a newly added variation, falls back to the control
					// carousel too.
					default:
						_resourceKind = IntroCarouselRessourceKind.android_control;
						break;

					// Only this key selects the variation carousel resource.
					case ABTest.Constantes.IntroCarousel.VariationAKey_Android:
						_resourceKind = IntroCarouselRessourceKind.android_variation1;
						break;
				}

				// Set last so that, once the poller sees it, _variation and _resourceKind are
				// already assigned.
				_didReceiveVariation = true;
			});
		}

		private void FetchWeeklyFeaturedTrack() {
			_weeklyFeaturedTrackManager.RequestWeeklyFeaturedTrack((featuredTrack) => {
				_didReceiveWeeklyFeaturedTrack = true;
			});
		}

		private IEnumerator WaitForFetchesToComplete(Action<IntroCarouselRessourceKind, IVariation> callback) {
			WaitForSeconds wait = new WaitForSeconds(0.2f);

			while (!_didReceiveVariation || !_didReceiveWeeklyFeaturedTrack) {
				yield return wait;
			}

			// A null callback still waits for both fetches, but nothing is reported.
			if (callback != null) {
				callback(_resourceKind, _variation);
			}
		}
	}
}
