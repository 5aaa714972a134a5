// The host's part: the MainScene ads object (BRAROTIAMoPubWrapper with its native event receiver)
// and the assets its Inspector fields hold, as the scene and asset files would; no app logic.
using System.Collections.Generic;
using BRAROTIA.Ads;
using BRAROTIA.Core.Settings;
using UnityEngine;
using static GuitarHost.Build;

namespace GuitarHost
{
    public static class AdsObjects
    {
        /// <summary>
        /// These names become the placement assets' object names, one for each ad kind.
        /// </summary>
        public const string InterstitialPlacement = "InterstitialPlacement";
        public const string RewardedVideoPlacement = "RewardedVideoPlacement";
        public const string BannerPlacement = "BannerPlacement";

        /// <summary>
        /// One CoreSettings asset is shared by the configuration and every placement. All three ad
        /// kinds are switched on, and the container holds exactly one placement for each.
        /// </summary>
        public static BRAROTIAMoPubWrapper Build()
        {
            var settings = ScriptableObject.CreateInstance<CoreSettings>(s =>
            {
                s.name = "CoreSettings";
                s.CurrentBuildTarget = BuildTarget.Prototype;
            });
            var configuration = ScriptableObject.CreateInstance<BRAROTIAMoPubConfiguration>(c =>
            {
                c.name = "MoPubConfiguration";
                c.InternalCoreSettings = settings;
                c.Interstitials = true;
                c.RewardedVideos = true;
                c.Banners = true;
            });
            var container = ScriptableObject.CreateInstance<BRAROTIAMoPubApplicationPlacementContainer>(c =>
            {
                c.name = "MoPubPlacements";
                c.ApplicationPlacements = new List<Placement>
                {
                    NewPlacement<BRAROTIAMoPubPlacement_Interstitial>(InterstitialPlacement, "interstitial-ad-unit", settings),
                    NewPlacement<BRAROTIAMoPubPlacement_RewardVideo>(RewardedVideoPlacement, "rewarded-video-ad-unit", settings),
                    NewPlacement<BRAROTIAMoPubPlacement_Banner>(BannerPlacement, "banner-ad-unit", settings),
                };
            });

            // Inactive while the Inspector fields are filled, so Awake sees them.
            var go = Inactive("BRAROTIAMoPubWrapper", null);
            // The wrapper and the native event receiver on it get their references while the
            // object is inactive; activation comes last.
            var wrapper = go.AddComponent<BRAROTIAMoPubWrapper>();
            wrapper.Configuration = configuration;
            wrapper.PlacementsContainer = container;
            go.AddComponent<BRAROTIAMoPubNativeEventReceiver>().InternalMopubWrapper = wrapper;
            go.SetActive(true);
            return wrapper;
        }

        /// <summary>
        /// The same ad unit id is written to all four platform id fields, so the placement resolves
        /// to one id on every platform.
        /// </summary>
        private static T NewPlacement<T>(string name, string adUnitId, CoreSettings settings) where T : Placement
        {
            return ScriptableObject.CreateInstance<T>(p =>
            {
                p.name = name;
                p.InternalCoreSettings = settings;
                p.InternalPlacementIdAndroid = adUnitId;
                p.InternalPlacementIdAndroidBRAROTIA = adUnitId;
                p.InternalPlacementIdIos = adUnitId;
                p.InternalPlacementIdIosBRAROTIA = adUnitId;
            });
        }
    }
}
