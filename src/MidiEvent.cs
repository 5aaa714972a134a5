/*
 * Base class for timed MIDI events, each with a start time and a priority. OffsetStartTime shifts
 * the event and, for a MusicNoteMidiEvent, its note. The shared comparison sorts events by time.
 */
using System;
using UnityEngine;

public abstract class MidiEvent
{
    protected MidiEvent(float startTime, int priority=0)
    {
        StartTime = startTime;
        Priority = priority;
    }

    public float StartTime { get; private set; }

    public readonly int Priority;

    public void OffsetStartTime(float offset)
    {
        this.StartTime += offset;
        if (GetType() == typeof(MusicNoteMidiEvent))
        {
            ((MusicNoteMidiEvent) this).MidiNote.time += offset;
        }
    }

    public static readonly Comparison<MidiEvent> MidiEventComparison = (midiEvent1, midiEvent2) =>
    {

        var dif = midiEvent1.StartTime.CompareTo(midiEvent2.StartTime);
        // Ties go to the higher priority first: priorities 2 and 0 give 0 − 2 = −2, so the
        // priority-2 event sorts earlier.
        return dif != 0 ? dif : midiEvent2.Priority - midiEvent1.Priority;
    };
}
