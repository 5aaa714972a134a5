/*
 * A scene component that builds Android audio engines and passes itself in to run their loading
 * coroutines and to parent the sampler's dispatcher object; the app and game variants make the
 * same call.
 */
using BRAROTIA.Audio.Internal.Android;
using UnityEngine;

namespace BRAROTIA.Audio
{
    public class AudioEngineFactory : MonoBehaviour
    {
        public MusicGamingAudioEngine CreateForApp(int nbPlayers, int nbSamples, int preferredNbTracks)
        {
            return AndroidEngineFactory.Create(this, nbPlayers, nbSamples, preferredNbTracks);
        }

        public MusicGamingAudioEngine CreateForGame(int nbPlayers, int nbSamples, int preferredNbTracks)
        {
            return AndroidEngineFactory.Create(this, nbPlayers, nbSamples, preferredNbTracks);
        }
    }
}
