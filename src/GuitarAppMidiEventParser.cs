/*
 * Turns a JSON song export into guitar gameplay data. ParseMidiFile reads track 0 as played notes
 * and track 1 as chord shapes, and groups each track's notes by identical time. Each note group
 * goes to the chord in force until the next chord's time, and string indexes come from matching
 * pitches against that chord. A note group becomes a down strum, an up strum or separate
 * single-note actions. ParseChordMap uses the same chord decoding on a file where every track is
 * one reference chord, and AnalyseChords logs chords that ChordMap does not know.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GuitarAppMidiEventParser
{
    /// <summary>
    /// Returned by ParseMidiFile: user actions in notes-track order, and one chord event per time
    /// group of the chords track, in track order.
    /// </summary>
    public struct ParsingResult
    {
        public IUserAction[] UserActions;
        public MidiChordEvent[] MidiChordEvents; 
    }
    
    public const int nbStrings = 6;
    /// <summary>
    /// Track 0 carries played notes plus strum markers; track 1 carries chord shapes, one note per
    /// string.
    /// </summary>
    public const int notesTrackIndex = 0;
    public const int chordsTrackIndex = 1;
    public const int nbTracks = 2;

    public const int muteMidiNumber = 0;
    /// <summary>
    /// In the notes track, a note with pitch 0 marks its time group as a down strum and pitch 1
    /// marks it as an up strum; the marker notes themselves are left out of the strum.
    /// </summary>
    public const int strumDownMidiNumber = 0;
    public const int strumUpMidiNumber = 1;

    public const float floatEpsilon = 0.00001f;
    public const int strumMinStrings = 3;
    
    public static ParsingResult ParseMidiFile(TextAsset jsonTextAsset)
    {
        string textData = jsonTextAsset.text;
        MidiFile midiFile = JsonUtility.FromJson<MidiFile>(textData);

        MidiTrack[] tracks = midiFile.tracks;
        MidiNote[] notesTrack = tracks[notesTrackIndex].notes;
        MidiNote[] chordsTrack = tracks[chordsTrackIndex].notes;

        List<MidiNote> tmpChordList = new List<MidiNote>();
        List<MidiNote> tmpNotesList = new List<MidiNote>();

        List<MidiChordEvent> chordsOut = new List<MidiChordEvent>();

        List<IUserAction> actionList = new List<IUserAction>();

        int noteIndex = 0;
        // i runs one ahead of the chord being read: after the inner loop it points at the first
        // note of the next time group, or at Length. Example with chord times 0,0,0,2,2,2: i
        // starts at 1, the group takes indexes 0 to 2, i stops at 3, the next chord starts at time
        // 2, and the outer i++ makes index 3 the next group's first note.
        for (int i = 1; i <= chordsTrack.Length; i++)
        {
            var note = chordsTrack[i - 1];
            tmpChordList.Add(note);
            for (; i < chordsTrack.Length && note.time == chordsTrack[i].time; i++)
            {
                tmpChordList.Add(chordsTrack[i]);
            }

            var currentChord = ChordEventFromList(tmpChordList);
            tmpChordList.Clear(); //for reuse

            // Notes earlier than the next chord's time belong to the current chord, and the last
            // chord gets infinity so it takes all remaining notes. There is no lower bound, so
            // notes before the first chord's time also fall to the first chord.
            float chordStartTime = i >= chordsTrack.Length ? float.PositiveInfinity : chordsTrack[i].time;

            // noteIndex carries over from chord to chord, so each note is read once; null here
            // means the notes track is used up.
            var noteInTrack = noteIndex < notesTrack.Length ? notesTrack[noteIndex] : null;
            while (noteInTrack != null && noteInTrack.time < chordStartTime)
            {
                tmpNotesList.Add(noteInTrack);
                noteIndex++;
                // Collects every following note with exactly the same time into the same group.
                for (; noteIndex < notesTrack.Length && noteInTrack.time == notesTrack[noteIndex].time; noteIndex++)
                {
                    tmpNotesList.Add(notesTrack[noteIndex]);
                }

                // A down-strum marker wins over an up-strum marker when a group holds both.
                if (tmpNotesList.Any(c => c.midi == strumDownMidiNumber))
                {
                    // Down strums list notes by ascending string index and up strums by descending
                    // index; notes whose pitch is not in the chord get index -1 and sort first
                    // here.
                    var notesInStrum =
                        tmpNotesList.Where(c => c.midi != strumDownMidiNumber)
                            .Select(c => MusicMidiEventFrom(c, currentChord))
                            .OrderBy(c => c.StringIndex)
                            .ToArray();

                    actionList.Add(new StrumUserAction
                    {
                        notes = notesInStrum,
                        orientation = StrumUserAction.Orientation.Down
                    });
                }
                else if (tmpNotesList.Any(c => c.midi == strumUpMidiNumber))
                {
                    var notesInStrum =
                        tmpNotesList.Where(c => c.midi != strumUpMidiNumber)
                            .Select(c => MusicMidiEventFrom(c, currentChord))
                            .OrderByDescending(c => c.StringIndex)
                            .ToArray();

                    actionList.Add(new StrumUserAction
                    {
                        notes = notesInStrum,
                        orientation = StrumUserAction.Orientation.Up
                    });
                }
                else
                {
                    // With no marker, each note in the group becomes its own single-note action,
                    // in track order.
                    tmpNotesList.ForEach(c =>
                    {
                        StrockUserAction stroke = new StrockUserAction
                        {
                            note = MusicMidiEventFrom(c, currentChord)
                        };
                        actionList.Add(stroke);
                    });
                }

                tmpNotesList.Clear();
                
                // Leaves the loop once the notes track is exhausted; otherwise the next group's
                // first note is tested against the chord boundary again.
                if(noteIndex >= notesTrack.Length) break;
                
                noteInTrack = notesTrack[noteIndex];
            }

            chordsOut.Add(currentChord);
        }

        return new ParsingResult()
        {
            UserActions = actionList.ToArray(),
            MidiChordEvents = chordsOut.ToArray()
        };
    }

    /// <summary>
    /// Only logs: a chord counts as invalid when its MidiChord hash code is not a key of
    /// ChordMap.Map, and then its six MIDI numbers are printed.
    /// </summary>
    public static void AnalyseChords(List<MidiChordEvent> chords)
    {
        Debug.Log("----- starting chords parsing analyse ----");
        Debug.Log("number of detected chords: " + chords.Count);
        foreach (MidiChordEvent e in chords)
        {
            if (!ChordMap.Map.ContainsKey(e.MidiChord.GetHashCode()))
            {
                Debug.Log(
                    "INVALIDE CHORD FOUND -- time: " + e.time + " midi: " + e.MidiChord.MidiNumbers[0] + " " +
                    e.MidiChord.MidiNumbers[1] + " " + e.MidiChord.MidiNumbers[2] + " " + e.MidiChord.MidiNumbers[3] +
                    " " + e.MidiChord.MidiNumbers[4] + " " + e.MidiChord.MidiNumbers[5]);
            }
        }

        Debug.Log("----- end chords parsing analyse ----");
    }

    public static ChordNameCorrespondance[] ParseChordMap(TextAsset jsonTextAsset)
    {
        string textData = jsonTextAsset.text;
        MidiFile midiFile = JsonUtility.FromJson<MidiFile>(textData);

        MidiTrack[] tracks = midiFile.tracks;

        // Each track becomes one correspondence holding only its decoded MIDI numbers; no name is
        // set here.
        return tracks.Select(ChordCorrespondanceFromTrack).ToArray();
    }

    /// <summary>
    /// The event time is the first note's time; callers group by equal time, so every note in the
    /// list shares it.
    /// </summary>
    private static MidiChordEvent ChordEventFromList(List<MidiNote> list)
    {
        return new MidiChordEvent
        {
            MidiChord = ChordFromList(list),
            time = list.First().time
        };
    }

    private static MidiChord ChordFromList(IEnumerable<MidiNote> list)
    {
        int[] midiNumbers = new int[nbStrings];

        foreach (var note in list)
        {
            // The string number is stored in velocity as n/127, so rounding velocity*127 recovers
            // n and subtracting one gives a zero-based index. Example: velocity 0.0236 gives
            // 2.997, which rounds to 3, so index 2. Values outside 1 to 6 throw
            // IndexOutOfRangeException, strings with no note stay 0, and a later note on the same
            // string overwrites an earlier one.
            int stringIndex = Mathf.RoundToInt(note.velocity * 127f) - 1; //weird midi file
            midiNumbers[stringIndex] = note.midi;
        }

        return new MidiChord(midiNumbers);
    }

    /// <summary>
    /// Returns the first string whose chord pitch equals the note's pitch, or -1 when the chord
    /// does not contain it.
    /// </summary>
    private static int StringIndexFromChord(int midiNumber, MidiChord chord)
    {
        int[] chordMidiArray = chord.MidiNumbers;
        for (int i = 0; i < chordMidiArray.Length; i++)
        {
            if (midiNumber == chordMidiArray[i])
            {
                return i;
            }
        }

        return -1;
    }

    private static MusicNoteMidiEvent MusicMidiEventFrom(MidiNote midiNote, MidiChordEvent chord)
    {
        // Every note event is tagged with the notes track index, whatever chord it is matched
        // against.
        return new MusicNoteMidiEvent(midiNote, notesTrackIndex, StringIndexFromChord(midiNote.midi, chord.MidiChord));
    }

    private static ChordNameCorrespondance ChordCorrespondanceFromTrack(MidiTrack track)
    {
        MidiChord midiChord = ChordFromList(track.notes);
        return new ChordNameCorrespondance
        {
            MidiNumbers = midiChord.MidiNumbers
        };
    }
}
