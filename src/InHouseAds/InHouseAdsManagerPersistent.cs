/*
 * Decides whether an in-house ad may be shown. It never shows one to subscribers or when the
 * device reports no internet. Otherwise it shows one only if at least 30 units of the supplied
 * clock have passed since the last show. The caller's function attempts the display and returns
 * whether it happened; only then is the persisted show count incremented and the last-show time
 * updated. The last-show time is set at construction, so the first ad also has to wait.
 */
using System;
using GuitarApplication;
using UnityEngine;
using Utils;

namespace InHouseAds
{
    public class InHouseAdsManagerPersistent : InHouseAdsManager
    {
        public const float MinimumTimeBetweenTwoInHouseAds = 30;

        private readonly InHouseAdsStorage _storage;
        private readonly Func<float> _getCurrentTimeFunction;
        private readonly Store.InAppManager _inappManager;
        private readonly ApplicationStatusHolder _applicationStatusHolder;

        private int _numberOfAdsShown;
        private float _lastShowTime;

        public InHouseAdsManagerPersistent(InHouseAdsStorage inHouseStorage, Func<float> getCurrentTimeFunction, Store.InAppManager inappManager, ApplicationStatusHolder applicationStatusHolder)
        {
            Utils.Precondition.CheckNotNull(inHouseStorage);
            Utils.Precondition.CheckNotNull(getCurrentTimeFunction);
            Utils.Precondition.CheckNotNull(inappManager);
            Utils.Precondition.CheckNotNull(applicationStatusHolder);
                
            _storage = inHouseStorage;
            _getCurrentTimeFunction = getCurrentTimeFunction;
            _inappManager = inappManager;
            _applicationStatusHolder = applicationStatusHolder;
            _lastShowTime = _getCurrentTimeFunction();
            _numberOfAdsShown = _storage.ReadNumberOfAdsShown();
        }

        public bool ShowInHouseAdsIfAppropriate(Func<InHouseAdsPlacement, bool> showInHouseScreenFunction)
        {
            if (_inappManager.IsSubscribe())
            {
                return false;
            }

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }
            
            var currentTime = _getCurrentTimeFunction();
            var timePassedSinceLastAd = currentTime - _lastShowTime;
            // Example: a last show at 100 and a current time of 125 give 25, so nothing is shown;
            // at 130 the check passes.
            var enoughTimePassed = timePassedSinceLastAd >= MinimumTimeBetweenTwoInHouseAds;
            
            var placement = GetNextPlacement();
            // The display function is not called at all when too little time has passed.
            if (enoughTimePassed && showInHouseScreenFunction(placement))
            {
                _numberOfAdsShown++;
                _storage.WriteNumberOfAdsShown(_numberOfAdsShown);
                _lastShowTime = currentTime;
                return true;
            }

            return false;
        }

        private InHouseAdsPlacement GetNextPlacement()
        {
            // Always returns the external interstitial.
            return InHouseAdsPlacement.ExternalInterstitialAd;
        }
    }
}
