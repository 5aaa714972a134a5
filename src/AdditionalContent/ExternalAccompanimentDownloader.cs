/*
 * Downloader contract exposing only an event for status message strings.
 */
using System;

namespace AdditionalContent
{
    public interface ExternalAccompanimentDownloader
    {
        event Action<string> InfoMessageChanged;
    }
}
