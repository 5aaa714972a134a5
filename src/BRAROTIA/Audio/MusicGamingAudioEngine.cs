/*
 * Top-level audio engine: its three units and a switch that turns audio rendering on or off.
 */
namespace BRAROTIA.Audio
{
    public interface MusicGamingAudioEngine
    {
        MultiPlayerUnit GetMultiPlayerUnit();
        SamplerUnit GetSamplerUnit();
        SamplingSynthUnit GetSamplingSynthUnit();
        void SetAudioRendering(bool enable);
    }
}
