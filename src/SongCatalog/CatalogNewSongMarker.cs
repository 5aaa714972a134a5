namespace SongCatalog
{
    public interface ICatalogNewSongMarker {
        bool ShouldSongBeMarkedAsNew(ISong song);

        void OnSongLoaded(string songId);
    }

    /*
     * This utility class provides a way to determine if a song should be marked as new.
     * A song should be marked as new if the catalog version where it is present has never been seen before
     * AND if it has never been played.
     */
    public class CatalogNewSongMarker : ICatalogNewSongMarker
    {
        private CatalogNewSongMarkerPersistence _newSongMarkerPersistence;

        public CatalogNewSongMarker()
        {
            _newSongMarkerPersistence = CatalogNewSongMarkerPersistence.loadFromFile();
        }

        public bool ShouldSongBeMarkedAsNew(ISong song)
        {
            // A played song is never new again, whatever its catalog version.
            if (HasSongWithIdAlreadyBeenLoaded(song.GetId()))
            {
                return false;
            }

            if (_newSongMarkerPersistence.SongCatalogVersionsToMarkAsNew.Contains(song.GetCatalogVersion()))
            {
                return true;
            }
            return false;
        }

        private bool HasSongWithIdAlreadyBeenLoaded(string songId)
        {
            return _newSongMarkerPersistence.AlreadyLoadedSongIds.Contains(songId);
        }

        /// <summary>
        /// Marks every version above shippedVersion up to newVersion as new, e.g. shipped 3 and new
        /// 5 adds 5 and 4.
        /// </summary>
        public void OnCatalogUpdatedToNewerVersion(int shippedVersion, int newVersion)
        {
            bool didUpdateList = false;
            // This loop will go through all the versions that have been added since the last time we updated the catalog
            for (int i = newVersion; i > shippedVersion; --i)
            {
                // If the version already exists, no need to update the persistence
                if (_newSongMarkerPersistence.SongCatalogVersionsToMarkAsNew.Contains(i))
                {
                    continue;
                }
                // Mark the version as new and flag the list to be saved
                _newSongMarkerPersistence.SongCatalogVersionsToMarkAsNew.Add(i);
                didUpdateList = true;
            }

            // Writes to disk only when a version was actually added.
            if (didUpdateList)
            {
                _newSongMarkerPersistence.saveToFile();
            }
        }

        public void OnSongLoaded(string songId)
        {
            // Repeat loads are ignored so the file is not rewritten on every play.
            if (_newSongMarkerPersistence.AlreadyLoadedSongIds.Contains(songId))
            {
                return;
            }
            _newSongMarkerPersistence.AlreadyLoadedSongIds.Add(songId);
            _newSongMarkerPersistence.saveToFile();
        }
    }
}
