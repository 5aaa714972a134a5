/*
 * Wraps another InAppManager so a loader is shown while a purchase or restore runs and hidden when
 * its callback arrives. Queries and VerifySubscription pass straight through. The wrapped
 * manager's unlock, lock and initialization events are raised again as this object's own events.
 */
using UnityEngine;
using System;
using static Utils.Precondition;

namespace Store
{
    public class InAppManagerWrapperWithLoader : InAppManager
    {
        private readonly Action<bool> _loaderVisibilityAction;
        private readonly InAppManager _inAppManager;

        public InAppManagerWrapperWithLoader(
            InAppManager inAppManager, 
            Action<bool> loaderVisibilityAction)
        {
            CheckNotNull(inAppManager);
            CheckNotNull(loaderVisibilityAction);
            _loaderVisibilityAction = loaderVisibilityAction;
            _inAppManager = inAppManager;
            // Subscribing here means events the wrapped manager raised before this constructor ran
            // are not forwarded. This class never detaches the handlers.
            _inAppManager.OnInAppInitializedDelegate += InAppManagerOnOnInAppInitializedDelegate;
            _inAppManager.OnInAppsLockedDelegate += InAppManagerOnOnInAppsLockedDelegate;
            _inAppManager.OnInAppsUnlockedDelegate += InAppManagerOnOnInAppsUnlockedDelegate;
        }

        public event OnInAppsUnlocked OnInAppsUnlockedDelegate;

        public event OnInAppsLocked OnInAppsLockedDelegate;

        public event OnInAppInitialized OnInAppInitializedDelegate;

        public bool IsSubscribe()
        {
            return _inAppManager.IsSubscribe();
        }

        public Status GetStatus()
        {
            return _inAppManager.GetStatus();
        }

        public ProductDetails ProductDetailsForId(string id)
        {
            return _inAppManager.ProductDetailsForId(id);
        }

        public InAppData Buy(string productId, Action<Payment.Result> callback = null)
        {
            // The loader is hidden only inside the replacement callback, so it stays visible until
            // the wrapped manager invokes that callback. The caller's own callback may be null.
            _loaderVisibilityAction(true);
            return _inAppManager.Buy(productId, result =>
            {
                _loaderVisibilityAction(false);
                if (callback != null) callback(result);
            });
        }

        private void InAppManagerOnOnInAppsUnlockedDelegate(string inappId)
        {
            if (OnInAppsUnlockedDelegate != null) OnInAppsUnlockedDelegate(inappId);
        }

        private void InAppManagerOnOnInAppsLockedDelegate(string inappId)
        {
            if (OnInAppsLockedDelegate != null) OnInAppsLockedDelegate(inappId);
        }

        private void InAppManagerOnOnInAppInitializedDelegate()
        {
            if (OnInAppInitializedDelegate != null) OnInAppInitializedDelegate();
        }

        public void VerifySubscription()
        {
            _inAppManager.VerifySubscription();
        }

        public void Restore(Action<bool> callback)
        {
            _loaderVisibilityAction(true);
            _inAppManager.Restore(success =>
            {
                _loaderVisibilityAction(false);
                // Unlike Buy, the callback is called without a null check, so it must not be null.
                callback(success);
            });
        }
    }
}
