// Stand-in for the Java side reached through AndroidJavaObject: com.unity3d.player.UnityPlayer (currentActivity) and the
// audio SDK classes the Mgae wrappers call. It keeps what is loaded and sounding, answers through the listeners it is
// handed, and prints what it plays. Packaged files are read from the Resources folder; extracted ones from
// persistentDataPath/game_audio/<unit>/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using JavaStandIn;

namespace UnityEngine
{
    internal static class JavaClasses
    {
        const string Sdk = "com.brarotia.sdk.audioengine.musicgaming.";

        static readonly Dictionary<string, Type> ByName = new()
        {
            ["com.unity3d.player.UnityPlayer"] = typeof(UnityPlayer),
            ["com.unity3d.player.UnityPlayerActivity"] = typeof(UnityPlayerActivity),
            [Sdk + "AudioEngineConfig"] = typeof(AudioEngineConfig),
            [Sdk + "AudioEngine"] = typeof(AudioEngine),
            [Sdk + "SamplerConfig"] = typeof(SamplerConfig),
            [Sdk + "SamplingSynthConfig"] = typeof(SamplingSynthConfig),
            [Sdk + "MultiPlayerConfig"] = typeof(MultiPlayerConfig),
            [Sdk + "SamplePathHolder"] = typeof(SamplePathHolder),
            [Sdk + "SamplerUnit"] = typeof(SamplerUnit),
            [Sdk + "SamplingSynthUnit"] = typeof(SamplingSynthUnit),
            [Sdk + "MultiPlayerUnit"] = typeof(MultiPlayerUnit),
            [Sdk + "InstrumentConfig"] = typeof(InstrumentConfig),
        };

        internal static Type Find(string className) =>
            ByName.TryGetValue(className, out var type) ? type : throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);

        internal static string NameOf(Type type) => ByName.FirstOrDefault(p => p.Value == type).Key ?? type.Name;
    }
}

namespace JavaStandIn
{
    using UnityEngine;

    static class Sdk
    {
        internal static void Print(string line) => StandIn.Print("[audio] " + line);

        internal static string Packaged(string path) => Path.Combine(StandIn.ResourcesRoot, path);

        internal static string Extracted(string unit, string path) => Path.Combine(Application.persistentDataPath, "game_audio", unit, path);

        internal static void Require(string file)
        {
            if (!File.Exists(file)) throw new AndroidJavaException("java.io.FileNotFoundException: " + file);
        }

        internal static int Index(int index, int count, string what) =>
            index >= 0 && index < count ? index : throw new AndroidJavaException($"java.lang.IndexOutOfBoundsException: {what} {index}, count {count}");

        internal static AndroidJavaProxy Listener(AndroidJavaProxy proxy, string unit) =>
            proxy == null || proxy.JavaInterface == "com.brarotia.sdk.audioengine.musicgaming." + unit + "$Listener"
                ? proxy
                : throw new AndroidJavaException("java.lang.ClassCastException: " + proxy.JavaInterface + " is not a " + unit + "$Listener");
    }

    class UnityPlayerActivity { }

    class UnityPlayer
    {
        /// <summary>
        /// currentActivity here is an empty object with no methods or fields, unlike Unity's
        /// UnityPlayer, where it holds the running Android Activity.
        /// </summary>
        public static readonly UnityPlayerActivity currentActivity = new();
    }

    class AudioEngineConfig
    {
        public readonly int NbChannels, SharedMode;
        public AudioEngineConfig(int nbChannels, int sharedMode) { NbChannels = nbChannels; SharedMode = sharedMode; }
    }

    class SamplerConfig
    {
        public readonly int NbSamples, MaxVoicesPerSample;
        public SamplerConfig(int nbSamples, int maxVoicesPerSample) { NbSamples = nbSamples; MaxVoicesPerSample = maxVoicesPerSample; }
    }

    class SamplingSynthConfig
    {
        public readonly int NbTracks, MaxPolyphony;
        public SamplingSynthConfig(int nbTracks, int maxPolyphony) { NbTracks = nbTracks; MaxPolyphony = maxPolyphony; }
    }

    class MultiPlayerConfig
    {
        public readonly int NbPlayers;
        public MultiPlayerConfig(int nbPlayers) { NbPlayers = nbPlayers; }
    }

    class AudioEngine
    {
        readonly MultiPlayerUnit players;
        readonly SamplerUnit sampler;
        readonly SamplingSynthUnit synth;

        public AudioEngine(UnityPlayerActivity context, AudioEngineConfig config, SamplerConfig samplerConfig,
            SamplingSynthConfig synthConfig, MultiPlayerConfig playerConfig)
        {
            if (context == null || config == null) throw new AndroidJavaException("java.lang.NullPointerException: context and config are required");
            players = playerConfig == null ? null : new MultiPlayerUnit(playerConfig.NbPlayers);
            sampler = samplerConfig == null ? null : new SamplerUnit(samplerConfig.NbSamples);
            synth = synthConfig == null ? null : new SamplingSynthUnit(synthConfig.NbTracks);
            Sdk.Print($"engine created: {config.NbChannels} channels, {playerConfig?.NbPlayers ?? 0} players, " +
                      $"{samplerConfig?.NbSamples ?? 0} samples, {synthConfig?.NbTracks ?? 0} tracks");
        }

        public MultiPlayerUnit getMultiPlayerUnit() => players;
        public SamplerUnit getSamplerUnit() => sampler;
        public SamplingSynthUnit getSamplingSynthUnit() => synth;

        public void destroy()
        {
            players?.StopAll();
            sampler?.StopAll();
            synth?.StopAll();
            Sdk.Print("engine destroyed");
        }
    }

    class SamplePathHolder
    {
        public readonly List<(string Path, bool IsResource)> Paths = new();
        public void addResourcePath(string path) => Paths.Add((path, true));
        public void addDiskPath(string path) => Paths.Add((path, false));
    }

    class SamplerUnit
    {
        readonly int maxSamples;
        readonly List<string> samples = new();
        readonly SortedSet<int> sounding = new();
        AndroidJavaProxy listener;

        public SamplerUnit(int maxSamples) { this.maxSamples = maxSamples; }

        public void setListener(AndroidJavaProxy proxy) => listener = Sdk.Listener(proxy, "SamplerUnit");

        public void load(SamplePathHolder holder)
        {
            if (holder.Paths.Count > maxSamples)
                throw new AndroidJavaException($"java.lang.IllegalArgumentException: {holder.Paths.Count} samples, at most {maxSamples}");
            foreach (var (path, isResource) in holder.Paths) Sdk.Require(isResource ? Sdk.Extracted("sampler", path) : path);
            StopAll();
            samples.Clear();
            samples.AddRange(holder.Paths.Select(p => p.Path));
            for (var i = 0; i < samples.Count; i++) Sdk.Print($"sample {i} loaded: {samples[i]}");
        }

        public void playSample(int index)
        {
            sounding.Add(Sdk.Index(index, samples.Count, "sample"));
            Sdk.Print($"sample {index} started: {samples[index]}");
            listener?.Invoke("onSampleStarted", new object[] { index });
        }

        public void stopSample(int index)
        {
            if (!sounding.Remove(Sdk.Index(index, samples.Count, "sample"))) return;
            Sdk.Print($"sample {index} stopped: {samples[index]}");
            listener?.Invoke("onSampleStopped", new object[] { index });
        }

        public float getDuration(int index)
        {
            Sdk.Index(index, samples.Count, "sample");
            return 0f;
        }

        internal void StopAll()
        {
            foreach (var index in sounding.ToList()) stopSample(index);
        }
    }

    class InstrumentConfig
    {
        public readonly string Name;
        readonly bool isInternal;
        readonly string[] noteFilePaths;

        InstrumentConfig(string name, bool isInternal, string[] noteFilePaths)
        {
            Name = name;
            this.isInternal = isInternal;
            this.noteFilePaths = noteFilePaths;
        }

        /// <summary>instrument_config.json: {"noteFiles": ["file", ...]}, file names relative to its folder.</summary>
        internal static InstrumentConfig Read(string configPath, bool isInternal)
        {
            var file = isInternal ? Sdk.Packaged(configPath) : configPath;
            Sdk.Require(file);
            var folder = Path.GetDirectoryName(configPath)?.Replace('\\', '/') ?? "";
            using var json = JsonDocument.Parse(File.ReadAllText(file));
            var paths = json.RootElement.GetProperty("noteFiles").EnumerateArray()
                .Select(f => folder.Length == 0 ? f.GetString() : folder + "/" + f.GetString()).ToArray();
            return new InstrumentConfig(folder, isInternal, paths);
        }

        public bool isInternalInstrument() => isInternal;
        public string[] getNoteFilePaths() => noteFilePaths;
    }

    class SamplingSynthUnit
    {
        readonly List<SortedSet<int>> sounding = new();
        InstrumentConfig instrument;

        public SamplingSynthUnit(int nbTracks) { setNumberOfTracks(nbTracks); }

        public InstrumentConfig createInternalInstrument(string configPath) => InstrumentConfig.Read(configPath, true);
        public InstrumentConfig createExternalInstrument(string configPath) => InstrumentConfig.Read(configPath, false);

        public void load(InstrumentConfig config)
        {
            foreach (var path in config.getNoteFilePaths())
                Sdk.Require(config.isInternalInstrument() ? Sdk.Extracted("sampling_synth", path) : path);
            StopAll();
            instrument = config;
            Sdk.Print($"instrument loaded: {config.Name} ({config.getNoteFilePaths().Length} note files)");
        }

        public void playNote(int track, int note, int velocity)
        {
            sounding[Sdk.Index(track, sounding.Count, "track")].Add(note);
            Sdk.Print($"note on track {track} note {note} velocity {velocity}" + (instrument == null ? " (silent: no instrument)" : ""));
        }

        public void stopNote(int track, int note)
        {
            if (sounding[Sdk.Index(track, sounding.Count, "track")].Remove(note)) Sdk.Print($"note off track {track} note {note}");
        }

        public void setPedalStatus(int track, bool on) =>
            Sdk.Print($"pedal {(on ? "on" : "off")} track {Sdk.Index(track, sounding.Count, "track")}");

        public void stopAllNotes(int track)
        {
            sounding[Sdk.Index(track, sounding.Count, "track")].Clear();
            Sdk.Print($"all notes off track {track}");
        }

        public void setNumberOfTracks(int nbTracks)
        {
            while (sounding.Count < nbTracks) sounding.Add(new SortedSet<int>());
            if (sounding.Count > nbTracks) sounding.RemoveRange(nbTracks, sounding.Count - nbTracks);
        }

        internal void StopAll()
        {
            for (var track = 0; track < sounding.Count; track++)
                if (sounding[track].Count > 0) stopAllNotes(track);
        }
    }

    class MultiPlayerUnit
    {
        class State
        {
            public string File;
            public bool Playing;
        }

        readonly State[] players;
        AndroidJavaProxy listener;

        public MultiPlayerUnit(int nbPlayers) { players = Enumerable.Range(0, nbPlayers).Select(_ => new State()).ToArray(); }

        State Player(int index) => players[Sdk.Index(index, players.Length, "player")];

        public void setListener(AndroidJavaProxy proxy) => listener = Sdk.Listener(proxy, "MultiPlayerUnit");

        public void loadInternalFile(int index, string path)
        {
            var player = Player(index);
            stop(index);
            player.File = File.Exists(Sdk.Packaged(path)) ? path : null;
            Sdk.Print(player.File != null ? $"player {index} loaded: {path}" : $"player {index} failed to load: {path}");
            listener?.Invoke("onLoadCompleted", new object[] { index, player.File != null, player.File != null ? "" : "File not found: " + path });
        }

        public void play(int index)
        {
            var player = Player(index);
            if (player.File == null) throw new AndroidJavaException($"java.lang.IllegalStateException: player {index} has nothing loaded");
            if (player.Playing) return;
            player.Playing = true;
            Sdk.Print($"player {index} started: {player.File}");
        }

        public void stop(int index)
        {
            var player = Player(index);
            if (!player.Playing) return;
            player.Playing = false;
            Sdk.Print($"player {index} stopped: {player.File}");
        }

        internal void StopAll()
        {
            for (var i = 0; i < players.Length; i++) stop(i);
        }
    }
}
