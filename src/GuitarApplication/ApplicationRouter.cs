using FreeMode;
using SongCatalog;
using UnityEngine;

namespace GuitarApplication
{
    public interface IApplicatoinLoaderDisplayer
    {
        void ShowLoader();
        void HideLoader();
    }

    /// <summary>
    /// Routers also own the loader overlay so transitions can show it while scenes change.
    /// </summary>
    public interface IApplicationRouter : IApplicatoinLoaderDisplayer
    {

        void RouteToStoreFromClickToLockedGuitar();
        void RouteFreeModeFromGuitarList();
        /// <summary>
        /// Takes the song to play in game.
        /// </summary>
        void RouteToInGameFromTrackList(ISong song);
        void RouteToFreeModeFromTrackList();
        void RouteToStoreFromClickVIPTrackListCell();
        void RouteToStoreFromTrackListNavBar();
        void RouteToFreeModeFromChordSelectior();
        /// <summary>
        /// The track passed is the one to start after the end screen.
        /// </summary>
        void RouteToInGameFromEndScreenWithNextTrack(ISong track);
        void RouteToFreeMode();
        void HideLaunchScreen();
    }
}
