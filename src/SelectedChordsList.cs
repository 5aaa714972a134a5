/*
 * Keeps the player's list of playable chords and which one is selected, persisted with
 * BinaryFormatter to SelectedChords.dat in the persistent data path. SelectedChordsListPersistance
 * is the serialized record, and its binder limits which types loading may create.
 * SelectedChordsList owns one such record behind a lazily created shared instance. Each add,
 * remove or select is saved to disk before its events are raised, so listeners see state that is
 * already saved. When no chords are stored, five default chords are written, the first being the
 * empty chord.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Utils;

[Serializable]
public class SelectedChordsListPersistance
{
    /// <summary>
    /// Index of the selected chord in _playableChords. SafeChecking resets it to 0 when it is too
    /// large.
    /// </summary>
    public int currentChordIndex;
    /// <summary>
    /// Holds interface references, so the concrete chord types must be serializable and allowed by
    /// ChordsSerializationBinder.
    /// </summary>
    public List<IMidiChord> _playableChords =  new List<IMidiChord>();

    public static SelectedChordsListPersistance loadFromFile()
    {
        if (System.IO.File.Exists(Application.persistentDataPath + "/SelectedChords.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new ChordsSerializationBinder();
            using (System.IO.FileStream file = System.IO.File.Open(Application.persistentDataPath + "/SelectedChords.dat", System.IO.FileMode.Open))
            {
                // Deserialization errors, including types the binder refuses, propagate to the
                // caller.
                return (SelectedChordsListPersistance)bf.Deserialize(file);
            }
        }
        return new SelectedChordsListPersistance();
    }

    public void saveToFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        using (System.IO.FileStream file = System.IO.File.Create(Application.persistentDataPath + "/SelectedChords.dat"))
        {
            bf.Serialize(file, this);
        }
    }

    private sealed class ChordsSerializationBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // A name that cannot be resolved, or a type that IsAllowed rejects, stops loading with
            // SerializationException.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Unexpected type in stored chords: " + typeName);
            }
            return type;
        }

        private static bool IsAllowed(Type type)
        {
            // Arrays and generic types are checked through their element and argument types. For
            // example, List<Type> fails on its Type argument.
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
            {
                return false;
            }
            // Any type from this assembly is allowed. From the core library, only primitives,
            // enums, string and System.Collections.Generic types pass, so List<int> is accepted.
            if (type.Assembly == typeof(SelectedChordsListPersistance).Assembly)
            {
                return true;
            }
            return type.Assembly == typeof(int).Assembly
                && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Namespace == "System.Collections.Generic");
        }
    }
}


public class SelectedChordsList : IChordsList, ISelectedChord, ICurrentChordProvider
{
    public event Action<IChordsList> OnSelectedChordsListChanged;
    public event Action<ISelectedChord, IMidiChord> OnSelectedChordChanged;
    public event Action<ICurrentChordProvider, IMidiChord> OnCurrentChordDidChange;

    /// <summary>
    /// RemoveChord never takes the list below this size.
    /// </summary>
    public const int minimumChords = 1;
    private SelectedChordsListPersistance persistence;
    /// <summary>
    /// Created by the first DefaultList call, and every later call returns it.
    /// </summary>
    private static SelectedChordsList _default;
    private int maxChordListSize;

    private SelectedChordsList(int maxChordListSize)
    {
        this.maxChordListSize = maxChordListSize;
        persistence = SelectedChordsListPersistance.loadFromFile();
        // An empty or missing file seeds five chords and saves them at once.
        if (persistence._playableChords.Count == 0)
        {
            persistence._playableChords = new List<IMidiChord>
            {
                new MidiChord(ChordMap.emptyChordMidiNumbers),
                new MidiChord(new int[]{0, 48, 52, 55, 60, 64}),
                new MidiChord(new int[]{0, 45, 52, 57, 60, 64}),
                new MidiChord(new int[]{41, 48, 53, 57, 60, 65}),
                new MidiChord(new int[]{43, 47, 50, 55, 62, 67})
            };
            persistence.saveToFile();
        }
        SafeChecking();
    }

    public List<IMidiChord> GetPlayableChords()
    {
        return persistence._playableChords;
    }

    /// <summary>
    /// maxChordListSize matters only on the first call. For example, DefaultList(4) after
    /// DefaultList() still caps the list at 6.
    /// </summary>
    public static SelectedChordsList DefaultList(int maxChordListSize = 6) {
        if (_default == null) {
            _default = new SelectedChordsList(maxChordListSize);
        }
        return _default;
    }

    public bool GetIsMuteRepresentationEnabled()
    {
        return true;
    }

    private void SafeChecking() {
        // An index at or past the end, such as 5 for a four-chord list, is reset to 0 and saved,
        // so GetCurrentMidiChord stays in bounds.
        if (persistence.currentChordIndex >= persistence._playableChords.Count() ){
            persistence.currentChordIndex = 0;
            persistence.saveToFile();
        }
        var mutedChord = new MidiChord((ChordMap.wrongOldEmptyChordMidiNumbers));
        // workaround for a moment in the history of this game where we stored
        // a wrong version of a muted chord with more than 6 strings.
        // chaging the array to more values than 6 cause a change in the hash causing
        // mutedChord != wrongOldEmptyChordMidiNumbers
        // so we have store any muted chord with a wrong number of values as the right muterd chord.
        for (int i = 0; i < persistence._playableChords.Count; i++) {
            // These replacements are made in memory only and reach the file with the next save.
            if (mutedChord.IsEqual(persistence._playableChords[i])){
                persistence._playableChords[i] = new MidiChord(ChordMap.emptyChordMidiNumbers);
            }
        }
    }

    public void AddChord(IMidiChord chord)
    {
        // Adding to a full list does nothing: no save and no event.
        if (persistence._playableChords.Count >= maxChordListSize) { return; }

        persistence._playableChords.Add(chord);
        persistence.saveToFile();

        OnSelectedChordsListChanged?.Invoke(this);
    }

    public bool RemoveChord(IMidiChord chord)
    {
        int listSize = persistence._playableChords.Count;
        bool removeSelectedCurrentChord = false;

        // Removal is refused at the minimum size, and when removing every equal entry would leave
        // the list below it, so the list never becomes empty through this method.
        if (listSize <= minimumChords) { return false; }

        var currentChord = GetCurrentMidiChord();
        Predicate<IMidiChord> compare = c => c.IsEqual(chord);
        // Equality uses IsEqual, so duplicates are all counted and all removed. For example, five
        // chords with two equal to the argument leave three.
        List<int> indexesWhichContainsChord = persistence._playableChords.IndexesWhere(compare);
        if (listSize - indexesWhichContainsChord.Count < minimumChords) { return false; }

        persistence._playableChords.RemoveAll(compare);
        persistence.saveToFile();

        // If the selected entry was removed, the selection falls back to index 0 and the selection
        // events follow the list event. Otherwise the index is recomputed from the old current
        // chord's new position.
        if (indexesWhichContainsChord.Contains(persistence.currentChordIndex))
        {
            persistence.currentChordIndex = 0;
            removeSelectedCurrentChord = true;
        }
        else
        {
            // Fix currentIndex after remove item in the list
            persistence.currentChordIndex = persistence._playableChords.IndexOf(currentChord);
        }
        // This second save stores the updated index.
        persistence.saveToFile();

        OnSelectedChordsListChanged?.Invoke(this);
        if (removeSelectedCurrentChord)
        {
            OnSelectedChordChanged?.Invoke(this, GetCurrentMidiChord());
            OnCurrentChordDidChange?.Invoke(this, GetCurrentMidiChord());
        }
        return true;
    }

    public void SelectChord(IMidiChord chord)
    {
        bool selected = false;
        // Selects the first equal entry. The events carry the argument instance, not the stored
        // one.
        for (int i = 0; i < persistence._playableChords.Count; i++)
        {
            if (chord.IsEqual(persistence._playableChords[i]))
            {
                persistence.currentChordIndex = i;
                persistence.saveToFile();
                selected = true;
                OnSelectedChordChanged?.Invoke(this, chord);
                OnCurrentChordDidChange?.Invoke(this, chord);

                break;
            }
        }
        // An empty chord that is not in the list is appended through AddChord, which raises only
        // the list event and does not select it. Any other unknown chord is ignored.
        if (!selected && chord.IsEmptyChord()) { AddChord(MidiChord.EmptyChord()); }
    }

    public IMidiChord GetCurrentMidiChord()
    {
        return persistence._playableChords[persistence.currentChordIndex];
    }

    public int GetCurrentMidiChordIndex()
    {
        return persistence.currentChordIndex;
    }
}
