/*
 * Shows one in-house placement, either the internal store or an external interstitial, and raises
 * CloseDelegate with itself when that display ends. Interstitials are preloaded for
 * non-subscribers, waiting for the ad wrapper's initialization when needed. They are reloaded
 * after a successful show or an interaction so the next one is ready. The store path sends a
 * display event for the end-game and pause-menu sources and listens to the store's dismiss event,
 * removing that listener in Close.
 */
using System;
using Ads;
using GuitarApplication;
using BRAROTIA.Ads;
using BRAROTIA.GameEvent;
using Store;

namespace InHouseAds
{
    public class InHouseAdsDisplayHandler
    {
        private readonly IInHouseStoreDisplayer _storeDisplayer;
        private readonly IGameEventSender _eventSender;
        private readonly InAppManager _inAppManager;
        private readonly ExternalAdsWrapper _externalAdsWrapper;
        private readonly ApplicationRouter _applicationRouter;

        public InHouseAdsDisplayHandler(IInHouseStoreDisplayer storeDisplayer, ExternalAdsWrapper externalAdsWrapper, IGameEventSender eventSender, InAppManager inAppManager, ApplicationRouter applicationRouter, string adPlacementId)
        {
            Utils.Precondition.CheckNotNull(storeDisplayer);
            Utils.Precondition.CheckNotNull(externalAdsWrapper);
            Utils.Precondition.CheckNotNull(eventSender);
            Utils.Precondition.CheckNotNull(inAppManager);
            Utils.Precondition.CheckNotNull(applicationRouter);
            Utils.Precondition.CheckNotNull(adPlacementId);
                
            _storeDisplayer = storeDisplayer;
            _externalAdsWrapper = externalAdsWrapper;
            _eventSender = eventSender;
            _inAppManager = inAppManager;
            _applicationRouter = applicationRouter;
            _inAppManager = inAppManager;
            this.adPlacementId = adPlacementId;
        }

        public string adPlacementId { get; private set; }
        
        public event Action<InHouseAdsDisplayHandler> CloseDelegate;

        /// <summary>
        /// Subscribers get nothing preloaded. OnAdsInit unregisters itself, so a registration leads
        /// to one preload.
        /// </summary>
        public void PreloadExternalAds()
        {
            if (_inAppManager.IsSubscribe())
            {
                return;
            }

            if (_externalAdsWrapper.IsInitialized())
            {
                PreloadAd();
            }
            else
            {
                _externalAdsWrapper.RegisterToInitialization(OnAdsInit);
            }
        }

        public void Show(InHouseAdsPlacement placement, InHouseDisplaySource source)
        {
            switch (placement)
            {
                case InHouseAdsPlacement.InternalStoreAd:
                    ShowStore(source);
                    break;
                case InHouseAdsPlacement.ExternalInterstitialAd:
                    ShowAd();
                    break;
                default:
                    // Any other placement value throws.
                    throw new Exception("InHouseAdsPlacement invalide");
            }
        }

        private void ShowStore(InHouseDisplaySource source)
        {
            switch (source)
            {
                // Other sources send no event but still show the store.
                case InHouseDisplaySource.EndGame:
                    _eventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.EndGame.StringValue());
                    break;
                case InHouseDisplaySource.PauseMenu:
                    _eventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.PauseMenu.StringValue());
                    break;
            }
            // Removing before adding keeps a single subscription when the store is shown several
            // times.
            _storeDisplayer.OnInHouseStoreDismiss -= Close;
            _storeDisplayer.OnInHouseStoreDismiss += Close;
            _storeDisplayer.DisplayInHouseStore();
        }

        private void ShowAd()
        {
            _externalAdsWrapper.DisplayContent(PlacementType.Interstitial, adPlacementId, result =>
            {
                // On a successful show result the handler closes and starts loading the next ad;
                // other results leave it open.
                if (result == PlacementShowHideResult.ShowHideSucceeded)
                {
                    Close();
                    PreloadAd();
                }
            }, interaction =>
            {
                // Any interaction report closes the handler and preloads the next ad.
                OnAdsClosed();
                PreloadAd();
            });
        }

        private void OnAdsInit()
        {
            _externalAdsWrapper.UnregisterToInitialization(OnAdsInit);
            PreloadAd();
        }

        private void PreloadAd()
        {
            // The load-state callback is empty, so the load result is not acted on here.
            _externalAdsWrapper.LoadContent(PlacementType.Interstitial, adPlacementId, state =>
            {
            }, false);
        }

        private void OnAdsClosed()
        {
            Close();
        }

        private void Close()
        {
            _storeDisplayer.OnInHouseStoreDismiss -= Close;
            CloseDelegate?.Invoke(this);
        }
    }
}
