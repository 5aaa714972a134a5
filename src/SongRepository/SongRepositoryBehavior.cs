/*
 * Gathers songs from a serialized patch data list and from the application's additional content
 * provider, then sorts them by the provider's id order list. Awake creates the list before the
 * first Refresh. Refresh rebuilds the list in place. GetSongs hands out a copy, so callers cannot
 * change the stored list.
 */
using System;
using System.Collections.Generic;
using SongCatalog;

namespace SongRepository
{
    public class SongRepositoryBehavior : UnityEngine.MonoBehaviour, SongRepository
    {
        [UnityEngine.SerializeField] private Patch.PatchDataList _patchDataList;
        private List<ISong> _songs;

        void Awake()
        {
            _songs = new List<ISong>();
            Refresh();
        }

        public List<ISong> GetSongs()
        {
            return new List<ISong>(_songs);
        }

        public void Refresh()
        {
            _songs.Clear();
            var nbSongs = _patchDataList.Songs.Count;

            for (var i = 0; i < nbSongs; i++)
            {
                var song = _patchDataList.Songs[i];
                _songs.Add(song);
            }

            var additionalContentProvider = GuitarApplication.ApplicationGraph.GetAdditionalContentProvider();
            var additionalSongs = additionalContentProvider.GetAdditionalSongs();
            var songsOrder = additionalContentProvider.GetSongsOrder();
            foreach (var song in additionalSongs)
            {
                _songs.Add(song);
            }

            OrderSongs(songsOrder, this._songs);
        }
        
        private static void OrderSongs(List<string> songsOrder, List<ISong> notOrderedSongs)
        {
            if (songsOrder.Count == 0)
            {
                return;
            }
            
            // An id missing from songsOrder ranks as Int32.MaxValue, after every listed id. With
            // order [b, a], songs a, c, b sort to b, a, c. List.Sort is unstable, so unlisted
            // songs keep no set order among themselves.
            notOrderedSongs.Sort((song1, song2) =>
            {
                var indexOfSong1 = songsOrder.IndexOf(song1.GetId());
                var indexOfSong2 = songsOrder.IndexOf(song2.GetId());

                indexOfSong1 = indexOfSong1 != -1 ? indexOfSong1 : Int32.MaxValue;
                indexOfSong2 = indexOfSong2 != -1 ? indexOfSong2 : Int32.MaxValue;

                return indexOfSong1.CompareTo(indexOfSong2);
            });
        }
    }
}
