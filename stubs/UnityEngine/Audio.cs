// Stand-in for Unity's audio types (AudioSource, AudioClip, WWW); plain holders, compile-level only in this app.
using System;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public bool LoadAudioData() => true;
    }

    public class AudioSource : Behaviour
    {
        public bool playOnAwake { get; set; } = true;
        public AudioClip clip { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() { isPlaying = false; time = 0; }
    }

    public class WWW : IDisposable
    {
        public string url { get; }
        public WWW(string url) => this.url = url;
        public bool isDone => true;
        /// <summary>
        /// Returns at once, without fetching the URL, a clip named after the file with length 0;
        /// Unity's WWW downloads and decodes the audio.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => new AudioClip { name = System.IO.Path.GetFileNameWithoutExtension(url) };
        public void Dispose() { }
    }
}
