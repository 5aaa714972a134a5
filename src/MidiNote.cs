/*
 * One note from the JSON; the parser reads velocity times 127 as a string number.
 */
using System;

[Serializable]
public class MidiNote
{
    public int midi;
    public float time;
    public float velocity;
    public float duration;
}
