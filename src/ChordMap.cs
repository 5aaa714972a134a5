/*
 * Turns six-number MIDI voicings into named chords and back, through one lookup table built from
 * NameMap. Each voicing is keyed by a hash of its numbers, so both directions share the same key.
 * The table is built once on the first read of Map and then reused. The conversion methods all
 * read Map and assume the key is present.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class ChordMap
{
    static Dictionary<int, ChordContainer> _internalMap = null;

    public static readonly int[] wrongOldEmptyChordMidiNumbers = new int[] { 160, 160, 160, 160, 160, 160, };
    public static readonly int[] emptyChordMidiNumbers = new int[] { 57, 57, 57, 57, 57, 57, };
    /// <summary>
    /// This is computed during static initialization and reads emptyChordMidiNumbers, so that array
    /// must stay declared above it.
    /// </summary>
    public static readonly int emptyChordMidiNumbersHash = GenerateMidiNumbersArrayHash(emptyChordMidiNumbers);

    public static Dictionary<int, ChordContainer> Map
        {
            get
            {
                // Once built, the table is never rebuilt, so changes made to NameMap after the
                // first read of Map are not seen.
                if (_internalMap != null )
                    return _internalMap;
                
                Dictionary<int, ChordContainer> map = new Dictionary<int, ChordContainer>();

                foreach (ChordNameCorrespondance chordNameCorrespondance in NameMap)
                {
                    // Voicings with the same numbers in the same order get the same key, whatever
                    // their names.
                    int hash = GenerateMidiNumbersArrayHash(chordNameCorrespondance.MidiNumbers);
                    
                    ChordContainer chordContainer = new ChordContainer
                    {
                        MidiChord = new MidiChord(chordNameCorrespondance.MidiNumbers),
                        Chord = new Chord
                        {
                            Hash = hash,
                            Name = chordNameCorrespondance.Name,
                            IsSolo = chordNameCorrespondance.IsSolo,
                            Fingers = chordNameCorrespondance.Fingers,
                            Key = chordNameCorrespondance.key,
                            Suffix = chordNameCorrespondance.suffix,
                        }
                    };


                    // When two entries share a key, the first one in NameMap is kept and the later
                    // one is only logged.
                    if ( map.ContainsKey(hash))
                    {
                        ChordContainer oldChord = map[hash];
                        Debug.Log("****** ------  old : " + oldChord.Chord.Name + " new: " + chordNameCorrespondance.Name);
                    }
                    else
                    { 
                        map.Add(hash, chordContainer);
                    }
                }

                _internalMap = map;

                return _internalMap;
            }
        }


    /// <summary>
    /// If the numbers are not in the table, the Dictionary indexer throws KeyNotFoundException
    /// rather than returning null.
    /// </summary>
    public static Chord ChordFromMidi(MidiChord midiChord)
    {
        return ChordMap.Map[ChordMap.GenerateMidiNumbersArrayHash(midiChord.MidiNumbers)].Chord;
    }

    public static IChord ChordFromMidi(IMidiChord midiChord)
    {
        return ChordMap.Map[ChordMap.GenerateMidiNumbersArrayHash(midiChord.GetMidiNumbers())].Chord;
    }

    public static MidiChord ChordToMidi(Chord chord)
    {
        // chord.Hash must be a key in Map, for example one taken from a Chord produced by
        // ChordFromMidi, or the lookup throws.
        return ChordMap.Map[chord.Hash].MidiChord;
    }

    public static IMidiChord ChordToMidi(IChord chord)
    {
        return ChordMap.Map[chord.GetHash()].MidiChord;
    }

    public static int GenerateMidiNumbersArrayHash(int[] array)
    {
        // Each number is padded to at least three digits. For example, {57,57,57,57,57,57} becomes
        // "057057057057057057" before the string's hash code is taken.
        string s = array.Aggregate(string.Empty, (text, i) => { return text + i.ToString("000"); });
        return s.GetHashCode();
    }


    /// <summary>
    /// Each entry is a name followed by six MIDI numbers. A name may appear more than once with
    /// different voicings, and each voicing is stored under its own key.
    /// </summary>
    public static ChordNameCorrespondance[] NameMap = new ChordNameCorrespondance[]
    {

        new ChordNameCorrespondance("F",48,51,55,60,65,72),
        new ChordNameCorrespondance("F#",49,54,58,61,66,73),
        new ChordNameCorrespondance("F#",49,47,42,42,41,42),
        new ChordNameCorrespondance("G",55,59,62,67,72,79),
        new ChordNameCorrespondance("F#m",49,52,57,61,66,73),
        new ChordNameCorrespondance("Am",57,52,57,60,64,69),
        new ChordNameCorrespondance("Cm",60,55,60,63,55,60),
        new ChordNameCorrespondance("F#m",42,42,42,42,41,42),
        new ChordNameCorrespondance("G#m",44,44,44,44,44,56),
        new ChordNameCorrespondance("Gm",55,58,62,67,70,53),
        new ChordNameCorrespondance("G#",44,47,51,56,61,68),
        new ChordNameCorrespondance("Dm",50,53,58,62,57,53),
        new ChordNameCorrespondance("Em",52,47,52,55,59,64),
        new ChordNameCorrespondance("D",50,57,62,66,62,50),
        new ChordNameCorrespondance("Bb",46,53,58,62,58,46),
        new ChordNameCorrespondance("F#aug",49,53,57,61,61,49),
        new ChordNameCorrespondance("Asus4",57,50,57,62,57,57),
        new ChordNameCorrespondance("A#sus4",46,53,58,63,58,46),
        new ChordNameCorrespondance("A#",58,53,58,62,67,62),
        new ChordNameCorrespondance("C",0,48,52,55,60,64),
        new ChordNameCorrespondance("Am",0,45,52,57,60,64),
        new ChordNameCorrespondance("F",41,48,53,57,60,65),
        new ChordNameCorrespondance("G",43,47,50,55,62,67)
    };
}
