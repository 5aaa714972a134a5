/*
 * State of one extraction job: still running, finished, or failed on a file error.
 */
namespace BRAROTIA.Audio.Internal.Android
{
    public enum ExtractorStatus
    {
        InProgress,
        Success,
        Error
    }
}
