/*
 * Contract of the in-app purchase manager: events for unlocked, locked and initialized states, an
 * initialization Status, and calls to buy, restore, look up products and verify the subscription.
 */
using System;

namespace Store
{
    public delegate void OnInAppsUnlocked(string inappId);

    public delegate void OnInAppsLocked(string inappId);

    public delegate void OnInAppInitialized();

    public enum Status
    {
        Initializing,
        Initialized,
        InitializationFailed
    }

    public interface InAppManager
    {
        event OnInAppsUnlocked OnInAppsUnlockedDelegate;
        event OnInAppsLocked OnInAppsLockedDelegate;
        event OnInAppInitialized OnInAppInitializedDelegate;

        bool IsSubscribe();
        Status GetStatus();
        ProductDetails ProductDetailsForId(string id);
        /// <summary>
        /// The callback defaults to null, so a purchase can start without one.
        /// </summary>
        InAppData Buy(string productId, Action<Payment.Result> callback = null);
        void Restore(Action<bool> callback);
        void VerifySubscription();
    }
}
