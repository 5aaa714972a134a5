namespace BRAROTIA.Audio.Internal.Android.Mgae
{
    public interface AudioEngine
    {
        MultiPlayerUnit GetMultiPlayerUnit();
        SamplerUnit GetSamplerUnit();
        SamplingSynthUnit GetSamplingSynthUnit();
    }
}
