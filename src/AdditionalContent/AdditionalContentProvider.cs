/*
 * Read side of additional content: extra songs and their order.
 */
using System.Collections.Generic;

namespace AdditionalContent
{
    public interface AdditionalContentProvider
    {
        IEnumerable<SongCatalog.ISong> GetAdditionalSongs();
        List<string> GetSongsOrder();
    }
}
