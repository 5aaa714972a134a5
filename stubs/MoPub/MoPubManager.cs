// Stand-in for the MoPub Unity SDK's MoPubManager: the object that receives the SDK callbacks and
// raises them as static events. Its state lives as long as the simulated app: once the engine's
// Reset has destroyed its object, the next use starts afresh with no handlers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
    private static MoPubManager _instance;
    private static readonly Dictionary<string, Delegate> Handlers = new Dictionary<string, Delegate>();

    /// <summary>
    /// Clearing Handlers and MoPubAndroid's state once the manager object is gone belongs to this
    /// stub; the SDK's static events keep their subscribers whatever happens to the object.
    /// </summary>
    internal static void Session()
    {
        if (_instance != null) return;
        Handlers.Clear();
        MoPubAndroid.Forget();
        var go = new GameObject("MoPubManager");
        _instance = go.AddComponent<MoPubManager>();
        DontDestroyOnLoad(go);
    }

    /// <summary>
    /// In this stub, subscribing alone creates the manager object, which the SDK does not do.
    /// </summary>
    private static void Add(string name, Delegate handler)
    {
        Session();
        Handlers.TryGetValue(name, out var d);
        Handlers[name] = Delegate.Combine(d, handler);
    }

    private static void Remove(string name, Delegate handler)
    {
        if (Handlers.TryGetValue(name, out var d)) Handlers[name] = Delegate.Remove(d, handler);
    }

    internal static T Get<T>(string name) where T : Delegate => Handlers.TryGetValue(name, out var d) ? (T)d : null;

    public static event Action<string> OnSdkInitalizedEvent { add => Add(nameof(OnSdkInitalizedEvent), value); remove => Remove(nameof(OnSdkInitalizedEvent), value); }
    public static event Action<string, float> OnAdLoadedEvent { add => Add(nameof(OnAdLoadedEvent), value); remove => Remove(nameof(OnAdLoadedEvent), value); }
    public static event Action<string, string> OnAdFailedEvent { add => Add(nameof(OnAdFailedEvent), value); remove => Remove(nameof(OnAdFailedEvent), value); }
    public static event Action<string> OnInterstitialLoadedEvent { add => Add(nameof(OnInterstitialLoadedEvent), value); remove => Remove(nameof(OnInterstitialLoadedEvent), value); }
    public static event Action<string, string> OnInterstitialFailedEvent { add => Add(nameof(OnInterstitialFailedEvent), value); remove => Remove(nameof(OnInterstitialFailedEvent), value); }
    /// <summary>
    /// MoPubAndroid here never raises either expired event, whereas the SDK raises them when a
    /// loaded ad expires.
    /// </summary>
    public static event Action<string> OnInterstitialExpiredEvent { add => Add(nameof(OnInterstitialExpiredEvent), value); remove => Remove(nameof(OnInterstitialExpiredEvent), value); }
    public static event Action<string> OnInterstitialShownEvent { add => Add(nameof(OnInterstitialShownEvent), value); remove => Remove(nameof(OnInterstitialShownEvent), value); }
    public static event Action<string> OnInterstitialDismissedEvent { add => Add(nameof(OnInterstitialDismissedEvent), value); remove => Remove(nameof(OnInterstitialDismissedEvent), value); }
    public static event Action<string> OnRewardedVideoLoadedEvent { add => Add(nameof(OnRewardedVideoLoadedEvent), value); remove => Remove(nameof(OnRewardedVideoLoadedEvent), value); }
    public static event Action<string, string> OnRewardedVideoFailedEvent { add => Add(nameof(OnRewardedVideoFailedEvent), value); remove => Remove(nameof(OnRewardedVideoFailedEvent), value); }
    public static event Action<string> OnRewardedVideoExpiredEvent { add => Add(nameof(OnRewardedVideoExpiredEvent), value); remove => Remove(nameof(OnRewardedVideoExpiredEvent), value); }
    public static event Action<string> OnRewardedVideoShownEvent { add => Add(nameof(OnRewardedVideoShownEvent), value); remove => Remove(nameof(OnRewardedVideoShownEvent), value); }
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent { add => Add(nameof(OnRewardedVideoFailedToPlayEvent), value); remove => Remove(nameof(OnRewardedVideoFailedToPlayEvent), value); }
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent { add => Add(nameof(OnRewardedVideoReceivedRewardEvent), value); remove => Remove(nameof(OnRewardedVideoReceivedRewardEvent), value); }
    public static event Action<string> OnRewardedVideoClosedEvent { add => Add(nameof(OnRewardedVideoClosedEvent), value); remove => Remove(nameof(OnRewardedVideoClosedEvent), value); }
}
