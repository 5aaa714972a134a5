/*
 * Shows a loading status line. Each time the object is enabled, it resets the text to the
 * configured message. While the object exists, every info message from the external accompaniment
 * downloader replaces that text.
 */
using AdditionalContent;
using GuitarApplication;
using UnityEngine;
using UnityEngine.UI;

namespace LaunchFlow
{
    public class LoaderGuitarBehavior : MonoBehaviour
    {
        [SerializeField] private Text _statusText;
        [SerializeField] private string _message;

        private ExternalAccompanimentDownloader _externalSongDownloader;

        private void Awake()
        {
            _externalSongDownloader = ApplicationGraph.GetExternalAccompanimentDownloader();
            _externalSongDownloader.InfoMessageChanged += ExternalSongDownloaderOnInfoMessageChanged;
        }

        private void OnEnable()
        {
            _statusText.text = _message;
        }

        private void OnDestroy()
        {
            // Matches the subscription made in Awake, so the destroyed behaviour's handler is
            // removed from the downloader's event.
            _externalSongDownloader.InfoMessageChanged -= ExternalSongDownloaderOnInfoMessageChanged;
        }

        private void ExternalSongDownloaderOnInfoMessageChanged(string infoMessage)
        {
            _statusText.text = infoMessage;
        }
    }
}
