using System.Collections.Generic;
using SongCatalog;

namespace SongRepository
{
    public interface SongRepository
    {
        List<ISong> GetSongs();
        void Refresh();
    }
}
