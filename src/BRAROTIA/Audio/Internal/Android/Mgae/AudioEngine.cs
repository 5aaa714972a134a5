/*
 * Marker interface for the native audio engine; it declares no members.
 */
namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public interface AudioEngine
    {
    }
}
