// Audio: the Android engine built by AudioEngineFactory, its units and the SDK stand-in they drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRAROTIA.Audio;
using GuitarHost;
using UnityEngine;
using Xunit;

/// <summary>
/// The class is in the shared "engine" collection because it replaces the static StandIn.Print and
/// resets StandIn.
/// </summary>
[Collection("engine")]
public class AudioTests : IDisposable
{
    readonly string _dir = DataFolder.Fresh();
    /// <summary>
    /// This buffer captures every printed line. It is locked wherever it is touched, and Audio()
    /// drains it.
    /// </summary>
    readonly List<string> _lines = new List<string>();

    public AudioTests()
    {
        // StandIn is reset before Print is redirected, so the capture starts empty; Dispose resets
        // again and restores console printing.
        StandIn.Reset(_dir);
        StandIn.Print = line => { lock (_lines) _lines.Add(line); };
    }

    public void Dispose()
    {
        StandIn.Reset(_dir);
        StandIn.Print = Console.WriteLine;
    }

    /// <summary>
    /// The default counts (1 player, 5 samples, 2 tracks) match the engine that the app's launch
    /// logs, and each call builds a separate engine on a new GameObject.
    /// </summary>
    MusicGamingAudioEngine Engine(int players = 1, int samples = 5, int tracks = 2) =>
        new GameObject("Audio").AddComponent<AudioEngineFactory>().CreateForApp(players, samples, tracks);

    string[] Audio()
    {
        lock (_lines)
        {
            // Substring(8) drops the "[audio] " prefix. Clearing the buffer makes each call return
            // only lines printed since the previous call, so tests call it once to discard load
            // output.
            var audio = _lines.Where(l => l.StartsWith("[audio] ")).Select(l => l.Substring(8)).ToArray();
            _lines.Clear();
            return audio;
        }
    }

    /// <summary>
    /// The load's callback may fire at once or later. StandIn.RunUntil runs the engine for up to 2
    /// s until a result has been set, and the test fails if none arrives.
    /// </summary>
    static LoadingResult Wait(Action<Action<LoadingResult>> load)
    {
        LoadingResult result = null;
        load(r => result = r);
        Assert.True(StandIn.RunUntil(() => result != null, 2f));
        return result;
    }

    /// <summary>
    /// This is where a unit's files are extracted: _dir/game_audio/&lt;unit&gt;/&lt;path&gt;, for
    /// example game_audio/sampler/SamplesBRAROTIA/pianoLearn_click.opus.
    /// </summary>
    string Extracted(string unit, string path) => Path.Combine(_dir, "game_audio", unit, path);

    [Fact]
    public void Launch_builds_the_engine_loads_samples_and_guitar()
    {
        using var app = HostApp.Start(_dir);
        // Closing the intro carousel and running 2 s lets the launch finish loading before the log
        // is read; the engine creation line must be the first audio line.
        app.Click("Canvas/IntroCarousel/CloseButton");
        app.Run(2f);
        var audio = app.Output.Where(l => l.StartsWith("[audio] ")).ToList();
        Assert.Equal("[audio] engine created: 2 channels, 1 players, 5 samples, 2 tracks", audio[0]);
        Assert.Contains("[audio] sample 0 loaded: SamplesBRAROTIA/pianoLearn_applause.opus", audio);
        Assert.Contains("[audio] sample 4 loaded: SamplesBRAROTIA/pianoLearn_click.opus", audio);
        Assert.Contains("[audio] instrument loaded: Guitars/Classic (16 note files)", audio);
        Assert.True(File.Exists(Extracted("sampler", "SamplesBRAROTIA/pianoLearn_scoreUp.opus")));
        Assert.True(File.Exists(Extracted("sampling_synth", "Guitars/Classic/note_85.opus")));
        Assert.NotNull(GuitarApplication.ApplicationGraph.GetMusicGamingAudioEngine());
        Assert.True(app.Find("Canvas/FreeMode").activeInHierarchy);
    }

    [Fact]
    public void Sampler_maps_ids_to_native_indexes_in_insertion_order_and_relays_events()
    {
        var sampler = Engine().GetSamplerUnit();
        var configuration = new SamplerConfiguration();
        configuration.AddInternal("click", "SamplesBRAROTIA/pianoLearn_click");
        configuration.AddInternal("up", "SamplesBRAROTIA/pianoLearn_scoreUp");
        // Native indexes follow insertion order: "click" gets 0 and "up" gets 1, which is why "up"
        // logs as sample 1 below.
        Assert.True(Wait(done => sampler.Load(configuration, done)).IsSuccess());
        var events = new List<string>();
        sampler.SampleStarted += id => events.Add("+" + id);
        sampler.SampleStopped += id => events.Add("-" + id);
        Audio();

        sampler.Start("up");
        sampler.Start("click");
        // Start and stop events are not raised synchronously; they appear only after a
        // StandIn.Step. StopAll stops in reverse start order: click, then up.
        Assert.Empty(events);
        StandIn.Step();
        sampler.StopAll();
        StandIn.Step();

        Assert.Equal(new[] { "+up", "+click", "-click", "-up" }, events);
        Assert.Equal(new[]
        {
            "sample 1 started: SamplesBRAROTIA/pianoLearn_scoreUp.opus", "sample 0 started: SamplesBRAROTIA/pianoLearn_click.opus",
            "sample 0 stopped: SamplesBRAROTIA/pianoLearn_click.opus", "sample 1 stopped: SamplesBRAROTIA/pianoLearn_scoreUp.opus"
        }, Audio());
        // An id absent from the loaded configuration surfaces as an AndroidJavaException from the
        // start call.
        Assert.Throws<AndroidJavaException>(() => sampler.Start("unknown"));
    }

    [Fact]
    public void Sampler_reports_a_sample_that_fails_to_extract()
    {
        var configuration = new SamplerConfiguration();
        configuration.AddInternal("missing", "SamplesBRAROTIA/pianoLearn_missing");
        Assert.False(Wait(done => Engine().GetSamplerUnit().Load(configuration, done)).IsSuccess());
    }

    [Fact]
    public void Extraction_copies_requested_files_and_removes_the_unit_s_earlier_ones()
    {
        var engine = Engine();
        Assert.True(Wait(done => engine.GetSamplingSynthUnit().LoadInternal("Guitars/Electric", done)).IsSuccess());
        var first = new SamplerConfiguration();
        first.AddInternal("1", "SamplesBRAROTIA/pianoLearn_applause");
        first.AddInternal("2", "SamplesBRAROTIA/pianoLearn_click");
        Assert.True(Wait(done => engine.GetSamplerUnit().Load(first, done)).IsSuccess());
        Assert.True(File.Exists(Extracted("sampler", "SamplesBRAROTIA/pianoLearn_applause.opus")));

        var second = new SamplerConfiguration();
        second.AddInternal("2", "SamplesBRAROTIA/pianoLearn_click");
        Assert.True(Wait(done => engine.GetSamplerUnit().Load(second, done)).IsSuccess());
        // Loading a second configuration removes the sampler's files that the new one no longer
        // lists (applause) and keeps those it does (click). The sampling synth's files are left
        // alone.
        Assert.False(File.Exists(Extracted("sampler", "SamplesBRAROTIA/pianoLearn_applause.opus")));
        Assert.True(File.Exists(Extracted("sampler", "SamplesBRAROTIA/pianoLearn_click.opus")));
        Assert.True(File.Exists(Extracted("sampling_synth", "Guitars/Electric/note_40.opus")));

        // The synth likewise replaces its earlier instrument: Folk's 16 note files arrive and
        // Electric's note_40 is removed.
        Assert.True(Wait(done => engine.GetSamplingSynthUnit().LoadInternal("Guitars/Folk", done)).IsSuccess());
        Assert.False(File.Exists(Extracted("sampling_synth", "Guitars/Electric/note_40.opus")));
        Assert.Equal(16, Directory.GetFiles(Extracted("sampling_synth", "Guitars/Folk")).Length);
    }

    [Fact]
    public void Instrument_with_a_note_file_that_fails_to_extract_reports_a_failure()
    {
        var instrument = Path.Combine(_dir, "Guitars", "Broken");
        Directory.CreateDirectory(instrument);
        // The config lists note_40.opus, but the folder holds no such file, so extraction of that
        // note fails. The folder is given as a full path under _dir.
        File.WriteAllText(Path.Combine(instrument, "instrument_config.json"), "{ \"noteFiles\": [\"note_40.opus\"] }");
        Assert.False(Wait(done => Engine().GetSamplingSynthUnit().LoadInternal(instrument, done)).IsSuccess());
    }

    [Fact]
    public void Notes_and_stop_all_reach_the_sdk_with_track_note_and_velocity()
    {
        var synth = Engine().GetSamplingSynthUnit();
        Assert.True(Wait(done => synth.LoadInternal("Guitars/Classic", done)).IsSuccess());
        Audio();

        synth.NoteOn(0, 52, 63);
        synth.NoteOn(1, 40, 100);
        synth.NoteOff(0, 52);
        // With 2 tracks, StopAllNotes(true) sends one "all notes off" per track, after the
        // individual note events in call order.
        synth.StopAllNotes(true);
        Assert.Equal(new[]
        {
            "note on track 0 note 52 velocity 63", "note on track 1 note 40 velocity 100", "note off track 0 note 52",
            "all notes off track 0", "all notes off track 1"
        }, Audio());
    }

    [Fact]
    public void Guitar_preview_loads_on_player_0_plays_and_stops()
    {
        var player = Engine().GetMultiPlayerUnit().GetPlayer(0);
        // The preview name is set on the asset through StandIn.Set; the player loads it as
        // AllMusic/<name>.mp3 on player 0.
        var guitar = ScriptableObject.CreateInstance<Guitar>(g => StandIn.Set(g, "previewName", "FolkPreview"));
        var preview = new GuitarPreviewPlayer(player);
        Audio();

        preview.PlayPreviewForGuitar(guitar);
        StandIn.Step();
        preview.StopPreview();

        Assert.Equal(new[] { "player 0 loaded: AllMusic/FolkPreview.mp3", "player 0 started: AllMusic/FolkPreview.mp3", "player 0 stopped: AllMusic/FolkPreview.mp3" }, Audio());
    }

    [Fact]
    public void Player_reports_a_missing_file()
    {
        var player = Engine().GetMultiPlayerUnit().GetPlayer(0);
        var missing = Wait(done => player.LoadInternal("AllMusic/NoPreview", done));
        Assert.False(missing.IsSuccess());
        // A missing file is a failed result rather than an exception, and ".mp3" is appended to
        // the given path in its description.
        Assert.Equal("File not found: AllMusic/NoPreview.mp3", missing.GetDescription());
    }

    [Fact]
    public void Absent_units_are_refused()
    {
        // An engine built with no players and no samples refuses to hand out those units, throwing
        // ApplicationException.
        var engine = Engine(players: 0, samples: 0);
        Assert.Throws<ApplicationException>(() => engine.GetSamplerUnit());
        Assert.Throws<ApplicationException>(() => engine.GetMultiPlayerUnit());
    }

    [Fact]
    public void Unity_player_end_of_file_follows_the_speed_and_a_seek()
    {
        var host = new GameObject("Audio").AddComponent<AudioEngineFactory>();
        var player = (BRAROTIA.Audio.Internal.UnityEngine.UnityEnginePlayer)BRAROTIA.Audio.Internal.UnityEngine.UnityEngineFactory
            .Create(host, 1, 0, 0).GetMultiPlayerUnit().GetPlayer(0);
        // The player plays the host's AudioSource clip; a 10 s clip makes end-of-file times easy
        // to trace.
        host.GetComponent<AudioSource>().clip = new AudioClip { length = 10f };
        int ends = 0;
        player.EndOfFileReached += _ => ends++;
        // At speed 2 the 10 s clip ends after 5 s of run time: nothing at 4.9 s, one end by 5.2 s.
        player.SetSpeed(2f);
        player.Play();
        StandIn.Run(4.9f);
        Assert.Equal(0, ends);
        StandIn.Run(0.3f);
        Assert.Equal(1, ends);

        player.SetSpeed(1f);
        player.Play();
        // After a seek to 8 s at speed 1, 2 s remain: no end at 1.9 s, an end by 2.2 s.
        player.Seek(8f);
        StandIn.Run(1.9f);
        Assert.Equal(1, ends);
        StandIn.Run(0.3f);
        Assert.Equal(2, ends);

        // After Stop and Play at speed 4, an end arrives within 2.6 s, consistent with playback
        // restarting from 0 (10 s / 4 = 2.5 s).
        player.Stop();
        player.Play();
        player.SetSpeed(4f);
        StandIn.Run(2.6f);
        Assert.Equal(3, ends);
    }
}
