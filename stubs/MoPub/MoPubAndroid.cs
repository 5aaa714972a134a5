// Stand-in for the MoPub Unity SDK's MoPubAndroid: initialises, loads and shows ads at once with
// blank content (a request fails when the device is offline) and raises MoPubManager's events in
// the SDK's order with the ad unit id it was given. The host closes the ad on screen (CloseAd)
// and grants a rewarded video's reward (GrantReward).
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubAndroid : MoPubBase
{
    public const float BannerHeight = 50f;

    private static readonly HashSet<string> LoadedInterstitials = new HashSet<string>();
    private static readonly HashSet<string> LoadedRewardedVideos = new HashSet<string>();
    private static string _shownInterstitial;
    private static string _shownRewardedVideo;
    private static bool _initialized;

    internal static void Forget()
    {
        LoadedInterstitials.Clear();
        LoadedRewardedVideos.Clear();
        _shownInterstitial = _shownRewardedVideo = null;
        _initialized = false;
    }

    private static void Print(string line) => StandIn.Print("[ads] " + line);
    private static bool Offline => Application.internetReachability == NetworkReachability.NotReachable;

    public static bool IsSdkInitialized { get { MoPubManager.Session(); return _initialized; } }
    /// <summary>
    /// Fixed at false in this stub, so a consent dialog flow never starts; the MoPub SDK answers
    /// from its consent state.
    /// </summary>
    public static bool ShouldShowConsentDialog => false;

    public static class PartnerApi
    {
        /// <summary>
        /// Only prints in this stub, whereas the SDK records the user's consent.
        /// </summary>
        public static void GrantConsent() => Print("consent granted");
    }

    public static void InitializeSdk(SdkConfiguration sdkConfiguration)
    {
        MoPubManager.Session();
        _initialized = true;
        Print("sdk initialized with ad unit " + sdkConfiguration.AdUnitId + " and " + string.Join(", ", (object[])sdkConfiguration.NetworksToInit ?? new object[0]));
        MoPubManager.Get<Action<string>>(nameof(MoPubManager.OnSdkInitalizedEvent))?.Invoke(sdkConfiguration.AdUnitId);
    }

    // Offline, a request fails with the SDK's failure event for its kind.
    private static bool FailsOffline(string kind, string adUnitId, string failedEvent)
    {
        if (!Offline) return false;
        Print(kind + " " + adUnitId + " failed: no connection");
        MoPubManager.Get<Action<string, string>>(failedEvent)?.Invoke(adUnitId, "No connection");
        return true;
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) => Print("banner ad units " + string.Join(", ", adUnitIds));
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) => Print("interstitial ad units " + string.Join(", ", adUnitIds));
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) => Print("rewarded video ad units " + string.Join(", ", adUnitIds));

    public static void RequestInterstitialAd(string adUnitId, string keywords = "", string userDataKeywords = "")
    {
        MoPubManager.Session();
        if (FailsOffline("interstitial", adUnitId, nameof(MoPubManager.OnInterstitialFailedEvent))) return;
        LoadedInterstitials.Add(adUnitId);
        Print("interstitial " + adUnitId + " loaded");
        MoPubManager.Get<Action<string>>(nameof(MoPubManager.OnInterstitialLoadedEvent))?.Invoke(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        MoPubManager.Session();
        if (!LoadedInterstitials.Remove(adUnitId))
        {
            Print("interstitial " + adUnitId + " not ready");
            return;
        }
        _shownInterstitial = adUnitId;
        Print("interstitial " + adUnitId + " shown");
        MoPubManager.Get<Action<string>>(nameof(MoPubManager.OnInterstitialShownEvent))?.Invoke(adUnitId);
    }

    /// <summary>
    /// Mediation settings, keywords, location and customer id are ignored in this stub; the SDK
    /// sends them with the request.
    /// </summary>
    public static void RequestRewardedVideo(string adUnitId, List<object> mediationSettings = null, string keywords = null,
        string userDataKeywords = null, double latitude = 99999.0, double longitude = 99999.0, string customerId = null)
    {
        MoPubManager.Session();
        if (FailsOffline("rewarded video", adUnitId, nameof(MoPubManager.OnRewardedVideoFailedEvent))) return;
        LoadedRewardedVideos.Add(adUnitId);
        Print("rewarded video " + adUnitId + " loaded");
        MoPubManager.Get<Action<string>>(nameof(MoPubManager.OnRewardedVideoLoadedEvent))?.Invoke(adUnitId);
    }

    public static void ShowRewardedVideo(string adUnitId, string customData = null)
    {
        MoPubManager.Session();
        if (!LoadedRewardedVideos.Remove(adUnitId))
        {
            Print("rewarded video " + adUnitId + " not ready");
            MoPubManager.Get<Action<string, string>>(nameof(MoPubManager.OnRewardedVideoFailedToPlayEvent))?.Invoke(adUnitId, "Not ready");
            return;
        }
        _shownRewardedVideo = adUnitId;
        Print("rewarded video " + adUnitId + " shown");
        MoPubManager.Get<Action<string>>(nameof(MoPubManager.OnRewardedVideoShownEvent))?.Invoke(adUnitId);
    }

    public static void CreateBanner(string adUnitId, AdPosition adPosition)
    {
        MoPubManager.Session();
        if (FailsOffline("banner", adUnitId, nameof(MoPubManager.OnAdFailedEvent))) return;
        Print("banner " + adUnitId + " shown at " + adPosition + ", height " + BannerHeight);
        // The height is always 50 here, while the SDK reports the loaded banner's actual height.
        MoPubManager.Get<Action<string, float>>(nameof(MoPubManager.OnAdLoadedEvent))?.Invoke(adUnitId, BannerHeight);
    }

    /// <summary>
    /// Showing, hiding and destroying a banner only print in this stub; no view changes.
    /// </summary>
    public static void ShowBanner(string adUnitId, bool shouldShow) => Print("banner " + adUnitId + (shouldShow ? " shown" : " hidden"));
    public static void DestroyBanner(string adUnitId) => Print("banner " + adUnitId + " destroyed");

    /// <summary>Host: the user closes the interstitial or rewarded video on screen.</summary>
    public static void CloseAd()
    {
        MoPubManager.Session();
        var id = _shownInterstitial ?? _shownRewardedVideo;
        if (id == null)
        {
            Print("no ad on screen");
        }
        else if (_shownInterstitial != null)
        {
            _shownInterstitial = null;
            Print("interstitial " + id + " dismissed");
            MoPubManager.Get<Action<string>>(nameof(MoPubManager.OnInterstitialDismissedEvent))?.Invoke(id);
        }
        else
        {
            _shownRewardedVideo = null;
            Print("rewarded video " + id + " closed");
            MoPubManager.Get<Action<string>>(nameof(MoPubManager.OnRewardedVideoClosedEvent))?.Invoke(id);
        }
    }

    /// <summary>Host: the rewarded video on screen has been watched to its end.</summary>
    public static void GrantReward()
    {
        MoPubManager.Session();
        if (_shownRewardedVideo == null)
        {
            Print("no rewarded video on screen");
            return;
        }
        Print("rewarded video " + _shownRewardedVideo + " reward granted");
        // The reward is always labelled "reward" with amount 1 here; the SDK passes the label and
        // amount set up for the ad unit.
        MoPubManager.Get<Action<string, string, float>>(nameof(MoPubManager.OnRewardedVideoReceivedRewardEvent))?.Invoke(_shownRewardedVideo, "reward", 1f);
    }
}
