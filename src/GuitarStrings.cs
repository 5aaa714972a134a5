/*
 * Plays the guitar's strings. Touch detection reports which string was crossed, and this component
 * turns that into a note of the current chord on the shared sampling synth, starts the string's
 * oscillation and re-raises the touch. A chord provider supplies the chord. When the provider
 * enables mute representation, strings with MIDI number 0 show a mute indicator that follows chord
 * changes. The string sprites follow the holder's selected guitar through its skin. Touches are
 * ignored until a provider is set.
 */
using AssetBundles.GuitarSkin;
using GuitarApplication;
using BRAROTIA.Audio;
using UnityEngine;

[RequireComponent(typeof(StringsTouchDetector))]
public class GuitarStrings : MonoBehaviour
{
    public delegate void OnStringTouched(GuitarString sender, int stringIndex);
    public event OnStringTouched OnStringTouchedDelegate = null;

    public GuitarString[] guitarStrings;
    public GuitarHolder guitarHolder;

    public ICurrentChordProvider chordProvider { get; private set; }
    /// <summary>
    /// One flag per detector string index; a false entry makes touches on that string do nothing.
    /// </summary>
    public bool[] EnabledStringIndexes = new bool[6] { true, true, true, true, true, true };
    private IMidiChord _previousChord;

    private SamplingSynthUnit _samplingSynth = null;

    private void Start()
    {
        ApplicationGraph applicationGraph = GuitarApplication.ApplicationGraph.Get();
        _samplingSynth = applicationGraph.musicGamingAudioEngine.GetSamplingSynthUnit();

        StringsTouchDetector stringsTouchDetector = GetComponent<StringsTouchDetector>();
        // The detector needs these strings before it starts detecting, since its routine reads
        // their rects.
        stringsTouchDetector.SetupStrings(guitarStrings);


        guitarHolder.OnSelectedGuitarChanged += OnSelectedGuitarChanged;
        // Applies the current guitar's skin at once, since the event only covers later changes.
        OnSelectedGuitarChanged(guitarHolder.selectedGuitar);
    }

    void OnDestroy()
    {
        GetComponent<StringsTouchDetector>().OnStringTouchedDelegate -= HandleStringTouched;

        guitarHolder.OnSelectedGuitarChanged -= OnSelectedGuitarChanged;
    }

    public void SetupChordProvider(ICurrentChordProvider chordProvider)
    {
        if (this.chordProvider != null)
        {
            // Drops the old provider's subscription, so a replaced provider no longer drives the
            // mute indicators.
            this.chordProvider.OnCurrentChordDidChange -= OnCurrentChordDidChangeCallback;
        }

        this.chordProvider = chordProvider;
        // Resetting to an invalid chord makes the next touch count as a chord change and stop any
        // ringing notes.
        _previousChord = MidiChord.DefaultInvalidChord();

        if (chordProvider == null)
        {
            HideAllMutedStrings();
        }
        else if (chordProvider.GetIsMuteRepresentationEnabled())
        {
            // Mute indicators and their updates run only when the provider asks for them;
            // otherwise they are all hidden and chord changes are not listened to.
            UpdateMutedStrings(chordProvider.GetCurrentMidiChord());

            // Assign delegate
            this.chordProvider.OnCurrentChordDidChange += OnCurrentChordDidChangeCallback;
        }
        else
            HideAllMutedStrings();
    }

    public void StartTouchDetecting()
    {
        StringsTouchDetector stringsTouchDetector = GetComponent<StringsTouchDetector>();
        
        // Removing first keeps the handler subscribed only once, even if detection is started
        // repeatedly.
        stringsTouchDetector.OnStringTouchedDelegate -= HandleStringTouched;
        stringsTouchDetector.OnStringTouchedDelegate += HandleStringTouched;

        stringsTouchDetector.StartDetecting();
    }

    public void StopTouchDetecting()
    {
        StringsTouchDetector stringsTouchDetector = GetComponent<StringsTouchDetector>();
        
        stringsTouchDetector.OnStringTouchedDelegate -= HandleStringTouched;

        stringsTouchDetector.StopDetecting();
    }

    public void HandleStringTouched(GuitarString touchedString,int stringIndex)
    {
        if (chordProvider == null)
        {
            // Could not find MidiNumber
            return;
        }
        else if( EnabledStringIndexes[stringIndex] == false)
        {
            // The string at string index is not enabled
            return;
        }

        IMidiChord midiChord = chordProvider.GetCurrentMidiChord();
        // One MIDI number per string index; 0 marks a string the chord does not play.
        int midiNumber = midiChord.GetMidiNumbers()[stringIndex];

        // For a solo chord, a 0 falls back to the open-string number from ChordMap, so every
        // string sounds.
        if( midiNumber == 0 && midiChord.IsSolo())
        {
            midiNumber = ChordMap.emptyChordMidiNumbers[stringIndex];
        }

        // The first touch after a chord change stops all notes before the new one starts, so notes
        // of the old chord do not keep ringing.
        if (midiChord.IsEqual(_previousChord) == false)
        {
            _samplingSynth.StopAllNotes(true);
            _previousChord = midiChord;
        }

        // Channel 0 and velocity 63 for every touch that gets this far, including a number of 0.
        _samplingSynth.NoteOn(0, midiNumber, 63);

        // Only a sounding string is animated; a number of 0 leaves the string still.
        if (midiNumber != 0)
        {
            touchedString.StartOscillation();
        }

        if(OnStringTouchedDelegate != null)
        {
            OnStringTouchedDelegate(touchedString, stringIndex);
        }
    }

    ///////////////////////////////////////////////////////
    /// Mute Representation
    private void OnCurrentChordDidChangeCallback(ICurrentChordProvider sender, IMidiChord midiChord)
    {
        UpdateMutedStrings(midiChord);
    }

    private void UpdateMutedStrings(IMidiChord midiChord)
    {
        // Empty and solo chords show no mute marks at all.
        if (midiChord.IsEmptyChord())
        {
            HideAllMutedStrings();
            return;
        }
        else if (midiChord.IsSolo())
        {
            // No mute for solo
            HideAllMutedStrings();
            return;
        }

        int[] midiNumbers = midiChord.GetMidiNumbers();

        // Walks the chord's numbers by string index, so guitarStrings needs at least as many
        // entries as the chord has numbers.
        for (int index = 0; index < midiNumbers.Length; ++index)
        {
            if (midiNumbers[index] == 0)
            {
                guitarStrings[index].ShowMuteIndicator();
            }
            else
            {
                guitarStrings[index].HideMuteIndicator();
            }
        }
    }

    private void HideAllMutedStrings()
    {
        foreach (GuitarString currentString in guitarStrings)
        {
            currentString.HideMuteIndicator();
        }
    }
    ///////////////////////////////////////////////////////
    /// Guitar Selection
    private void OnSelectedGuitarChanged( IGuitar selectedGuitar )
    {
        // The skin arrives through a callback; each string gets its own sprite by index, and all
        // strings share one shadow sprite.
        selectedGuitar.GetSkinProxy().GetSkin((IGuitarSkin guitarSkin, bool success) =>
        {
            Sprite[] strings = guitarSkin.GetStrings();
            Sprite shadow = guitarSkin.GetStringShadow();

            for (int index = 0; index < guitarStrings.Length; ++index)
            {
                guitarStrings[index].ChangeStringAsset(strings[index]);
                guitarStrings[index].ChangeStringShadowAsset(shadow);
            }
        });
    }
}
