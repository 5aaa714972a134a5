/*
 * Declares an asynchronous request whose callback receives the weekly featured track.
 */
using System;

namespace Config
{
    public interface WeeklyFeaturedTrackManager
    {
        void RequestWeeklyFeaturedTrack(Action<WeeklyFeaturedTrack> callback);
    }
}
