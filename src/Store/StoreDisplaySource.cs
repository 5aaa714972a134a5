/*
 * Two enums name the screen or action that opened the store and the way it was closed;
 * StoreEventExtensions turns each value into a fixed upper-snake-case string, e.g.
 * ClickLockedGuitar gives CLICK_LOCKED_GUITAR.
 */
using System;

namespace Store
{
    /// <summary>
    /// A new value here also needs a case in StringValue, or converting it throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    public enum StoreDisplaySource
    {
        FreeModeInterface,
        OpeningApp,
        IngamePauseNavBar,
        ClickLockedGuitar,
        GuitarStoreNavBar,
        ClickPremiumTrack,
        TrackListNavBar,
        EndGame,
        PauseMenu
    }

    /// <summary>
    /// Likewise, each dismiss reason needs its own case in the matching StringValue.
    /// </summary>
    public enum StoreDismissReason
    {
        CloseButton,
        Restore
    }

    /// <summary>The strings sent with the store display and dismiss events.</summary>
    public static class StoreEventExtensions
    {
        public static string StringValue(this StoreDisplaySource source)
        {
            switch (source)
            {
                case StoreDisplaySource.FreeModeInterface: return "FREE_MODE_INTERFACE";
                case StoreDisplaySource.OpeningApp: return "OPENING_APP";
                case StoreDisplaySource.IngamePauseNavBar: return "INGAME_PAUSE_NAV_BAR";
                case StoreDisplaySource.ClickLockedGuitar: return "CLICK_LOCKED_GUITAR";
                case StoreDisplaySource.GuitarStoreNavBar: return "GUITAR_STORE_NAV_BAR";
                case StoreDisplaySource.ClickPremiumTrack: return "CLICK_PREMIUM_TRACK";
                case StoreDisplaySource.TrackListNavBar: return "TRACK_LIST_NAV_BAR";
                case StoreDisplaySource.EndGame: return "END_GAME";
                case StoreDisplaySource.PauseMenu: return "PAUSE_MENU";
                // Reached only by values outside the declared members, such as an integer cast to
                // the enum.
                default: throw new ArgumentOutOfRangeException(nameof(source), source, null);
            }
        }

        public static string StringValue(this StoreDismissReason reason)
        {
            switch (reason)
            {
                case StoreDismissReason.CloseButton: return "CLOSE_BUTTON";
                case StoreDismissReason.Restore: return "RESTORE";
                default: throw new ArgumentOutOfRangeException(nameof(reason), reason, null);
            }
        }
    }
}
