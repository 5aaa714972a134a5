/*
 * Opens the store from several screens and returns to the right screen when it closes. Each Show
 * method records a reference name for where the store came from, asks the presenter to show the
 * screen, and sends a StoreDisplay event with its source. The constructor registers this router
 * with the presenter, which calls OnStoreHide from CloseStore. OnStoreHide then raises the event
 * for the recorded origin. _originInterfaceName is the only state the methods share, and the last
 * Show call overwrites it.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Utils;
using BRAROTIA.GameEvent;
using BRAROTIA;
using UnityEngine.Purchasing;

namespace Store
{
    public class StoreRouterImpl : StoreRouter, InHouseAds.IInHouseStoreDisplayer
    {
        public StorePresenter storePresenter { get; private set; }
        public IGameEventSender gameEventSender { get; private set; }

        /// <summary>
        /// These names are both the stored origin and the switch labels in OnStoreHide, so each one
        /// selects which event is raised on hide.
        /// </summary>
        private const string freeModeRefName = "free_mode";
        private const string pauseMenuModeRefName = "ingame_pause_menu";
        private const string guitarSelectionMenuRefName = "guitar_selection_menu";
        private const string trackListRefName = "track_list";

        private const string inHouseRefName = "inHouse";

        public StoreRouterImpl(StorePresenter storePresenter, IGameEventSender gameEventSender)
        {
            Precondition.CheckNotNull(storePresenter);
            Precondition.CheckNotNull(gameEventSender);

            this.storePresenter = storePresenter;
            this.gameEventSender = gameEventSender;

            // Without this registration, CloseStore would never reach OnStoreHide.
            storePresenter.SetupRouter(this);
        }

        /// <summary>
        /// This is null until a Show method runs. A hide in that state falls into the default
        /// branch and raises no event.
        /// </summary>
        private string _originInterfaceName;

        // ========================= FromFreeModeInterface =========================
        public event Action ShowFreeModeInterface;

        public void ShowStoreFromFreeModeInterface()
        {
            _originInterfaceName = freeModeRefName;
            storePresenter.ShowScreen();
            gameEventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.FreeModeInterface.StringValue());
        }

        /// <summary>
        /// Opening the app reuses the free mode origin, so closing the store returns to the free
        /// mode interface. Only the event source tells the two entry points apart.
        /// </summary>
        public void ShowStoreFromOpeningApp()
        {
            _originInterfaceName = freeModeRefName;
            storePresenter.ShowScreen();
            gameEventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.OpeningApp.StringValue());
        }

        // ========================= FromPauseInGameInterface =========================
        public event Action ShowPauseInGameInterface;

        public void ShowStoreFromPauseInGameInterface()
        {
            _originInterfaceName = pauseMenuModeRefName;
            storePresenter.ShowScreen();
            gameEventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.IngamePauseNavBar.StringValue());
        }

        // =================== FromSelectLockedGuitarInterface ====================
        public event Action ShowGuitarSelectionMenuInterface;

        public void ShowStoreFromSelectLockedGuitar()
        {
            _originInterfaceName = guitarSelectionMenuRefName;
            storePresenter.ShowScreen();
            gameEventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.ClickLockedGuitar.StringValue());
        }

        /// <summary>
        /// This entry point and ShowStoreFromSelectLockedGuitar share the guitar menu origin and
        /// differ only in their event source.
        /// </summary>
        public void ShowStoreFromClickUnlockAllOnGuitarList()
        {
            _originInterfaceName = guitarSelectionMenuRefName;
            storePresenter.ShowScreen();
            gameEventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.GuitarStoreNavBar.StringValue());
        }

        // ====================== FromClickVIPTrackInterface =======================
        public event Action ShowTrackList;

        public void ShowStoreFromClickVIPTrack()
        {
            _originInterfaceName = trackListRefName;
            storePresenter.ShowScreen();
            gameEventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.ClickPremiumTrack.StringValue());
        }

        public void ShowStoreFromTrackListNavBar()
        {
            _originInterfaceName = trackListRefName;
            storePresenter.ShowScreen();
            gameEventSender.SendEvent(EventType.StoreDisplay, StoreDisplaySource.TrackListNavBar.StringValue());
        }

        // ========================================================================
        public void OnStoreHide()
        {
            // The origin is not cleared here, so a later hide without a new Show call raises the
            // same event again. The null checks skip events that have no subscribers.
            switch (_originInterfaceName)
            {
                case freeModeRefName:
                    if (ShowFreeModeInterface != null)
                        ShowFreeModeInterface();
                    break;
                case pauseMenuModeRefName:
                    if (ShowPauseInGameInterface != null)
                        ShowPauseInGameInterface();
                    break;
                case guitarSelectionMenuRefName:
                    if(ShowGuitarSelectionMenuInterface != null)
                        ShowGuitarSelectionMenuInterface();
                    break;
                case trackListRefName:
                    if(ShowTrackList != null)
                        ShowTrackList();
                    break;

                case inHouseRefName:
                    if (OnInHouseStoreDismiss != null)
                        OnInHouseStoreDismiss();
                    break;

                default:
                    break;
            }
        }

        public event Action OnInHouseStoreDismiss;

        /// <summary>
        /// Unlike the other entry points, this one sends no StoreDisplay event.
        /// </summary>
        public void DisplayInHouseStore()
        {
            _originInterfaceName = inHouseRefName;
            storePresenter.ShowScreen();
        }
    }
}
