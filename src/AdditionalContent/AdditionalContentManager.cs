using System;
using System.Collections.Generic;

namespace AdditionalContent
{
    /// <summary>
    /// Downloadable songs and their order. This build has no download source, so the launch sync
    /// finds nothing new and the catalogue keeps only its built-in songs.
    /// </summary>
    public class AdditionalContentManager : AdditionalContentSynchronizer, ExternalAccompanimentDownloader, AdditionalContentProvider
    {
        private readonly List<SongCatalog.ISong> _songs = new List<SongCatalog.ISong>();
        private readonly List<string> _songsOrder = new List<string>();

        public event Action<string> InfoMessageChanged;

        public void Synchronize(Action onDone)
        {
            onDone();
        }

        public IEnumerable<SongCatalog.ISong> GetAdditionalSongs()
        {
            return new List<SongCatalog.ISong>(_songs);
        }

        public List<string> GetSongsOrder()
        {
            return new List<string>(_songsOrder);
        }
    }
}
