/*
 * Root object JsonUtility fills from the song JSON; the parser reads its tracks.
 */
using System;

[Serializable]
public class MidiFile
{
    public float startTime;
    public float duration;
    public MidiTrack[] tracks;
}
