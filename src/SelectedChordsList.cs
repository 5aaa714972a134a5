using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Utils;

/// <summary>
/// Saved form of the chord list and the selected index, written to SelectedChords.dat.
/// </summary>
[Serializable]
public class SelectedChordsListPersistance
{
    public int currentChordIndex;
    public List<IMidiChord> _playableChords =  new List<IMidiChord>();

    public static SelectedChordsListPersistance loadFromFile()
    {
        if (System.IO.File.Exists(Application.persistentDataPath + "/SelectedChords.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder limits which types can be built from the file.
            bf.Binder = new ChordsSerializationBinder();
            const System.IO.FileMode fileMode = System.IO.FileMode.Open;
            using (System.IO.FileStream file = System.IO.File.Open(Application.persistentDataPath + "/SelectedChords.dat", fileMode))
            {
                SelectedChordsListPersistance obj = (SelectedChordsListPersistance)bf.Deserialize(file);
                return obj;
            }
        }
        // With no file, the result is an empty list at index 0, and the list constructor then
        // seeds the defaults.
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
        /// <summary>
        /// Unknown types, and types that fail the allow-list, throw instead of being created.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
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
            // example, List<MidiChord> passes only if MidiChord passes.
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
            {
                return false;
            }
            if (type.Assembly == typeof(SelectedChordsListPersistance).Assembly)
            {
                return true;
            }
            // From the core library, only primitives, enums, string and generic collections are
            // allowed.
            return type.Assembly == typeof(int).Assembly
                && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type.Namespace == "System.Collections.Generic");
        }
    }
}


/// <summary>
/// Process-wide chord list, capped at a maximum size and never shrunk below minimumChords. Every
/// change is written to disk at once.
/// </summary>
public class SelectedChordsList : IChordsList, ISelectedChord, ICurrentChordProvider
{
    public event Action<IChordsList> OnSelectedChodsListChanged;
    public event Action<ISelectedChord, IMidiChord> OnSelectedChodChanged;
    public event Action<ICurrentChordProvider, IMidiChord> OnCurrentChodeDidChange;

    public const int minimumChords = 1;
    private SelectedChordsListPersistance persistance;
    private static SelectedChordsList _default;
    private int maxChordListSize;

    private SelectedChordsList(int maxChordListSize)
    {
        this.maxChordListSize = maxChordListSize;
        persistance = SelectedChordsListPersistance.loadFromFile();
        // A missing or empty save is seeded with the empty chord and four chords, then saved.
        if (persistance._playableChords.Count == 0)
        {
            persistance._playableChords = new List<IMidiChord>
            {
                new MidiChord(ChordMap.emptyChordMidiNumbers),
                new MidiChord(new int[]{0, 48, 52, 55, 60, 64}),
                new MidiChord(new int[]{0, 45, 52, 57, 60, 64}),
                new MidiChord(new int[]{41, 48, 53, 57, 60, 65}),
                new MidiChord(new int[]{43, 47, 50, 55, 62, 67})
            };
            persistance.saveToFile();
        }
        // Runs after seeding, so the index is always checked against a non-empty list.
        SafeChecking();
    }

    public List<IMidiChord> GetPlayableChords()
    {
        return persistance._playableChords;
    }

    /// <summary>
    /// maxChordListSize takes effect only on the first call, and later calls return the existing
    /// instance unchanged.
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
        // An index past the end is reset to 0, so GetCurrentMidiChord does not throw.
        if (persistance.currentChordIndex >= persistance._playableChords.Count() ){
            persistance.currentChordIndex = 0;
            persistance.saveToFile();
        }
        var mutedChord = new MidiChord((ChordMap.wrongOldEmpltyChordMidiNumbers));
        // workaround for a moment in the history of this game where we stored
        // a wrong version of a muted chord with more than 6 strings.
        // chaging the array to more values than 6 cause a change in the hash causing
        // mutedChord != wrongOldEmpltyChordMidiNumbers
        // so we have store any muted chord with a wrong number of values as the right muterd chord.
        for (int i = 0; i < persistance._playableChords.Count; i++) {
            if (mutedChord.IsEqual(persistance._playableChords[i])){
                persistance._playableChords[i] = new MidiChord(ChordMap.emptyChordMidiNumbers);
            }
        }
    }

    public void AddChord(IMidiChord chord)
    {
        // Adds are silently dropped when the list is full, and no event fires.
        if (persistance._playableChords.Count >= maxChordListSize) { return; }

        persistance._playableChords.Add(chord);
        persistance.saveToFile();

        OnSelectedChodsListChanged?.Invoke(this);
    }

    public bool RemoveChord(IMidiChord chord)
    {
        int listSize = persistance._playableChords.Count;
        bool removeSelectedCurrentChord = false;

        // Removal is refused at the minimum size, and when removing every equal entry would leave
        // the list below it, so the list never becomes empty through this method.
        if (listSize <= minimumChords) { return false; }

        // The current chord is captured before removal so that its new index can be found
        // afterwards.
        var currentChord = GetCurrentMidiChord();
        Predicate<IMidiChord> compare = c => c.IsEqual(chord);
        List<int> indexesWhichContainsChord = persistance._playableChords.IndexesWhere(compare);
        if (listSize - indexesWhichContainsChord.Count < minimumChords) { return false; }

        persistance._playableChords.RemoveAll(compare);
        persistance.saveToFile();

        // If the selected chord was removed, selection falls back to index 0. Only in that case
        // are the selection events raised.
        if (indexesWhichContainsChord.Contains(persistance.currentChordIndex))
        {
            persistance.currentChordIndex = 0;
            removeSelectedCurrentChord = true;
        }
        else
        {
            // Fix currentIndex after remove item in the list
            persistance.currentChordIndex = persistance._playableChords.IndexOf(currentChord);
        }
        persistance.saveToFile();

        OnSelectedChodsListChanged?.Invoke(this);
        if (removeSelectedCurrentChord)
        {
            OnSelectedChodChanged?.Invoke(this, GetCurrentMidiChord());
            OnCurrentChodeDidChange?.Invoke(this, GetCurrentMidiChord());
        }
        return true;
    }

    public void SelectChord(IMidiChord chord)
    {
        bool selected = false;
        for (int i = 0; i < persistance._playableChords.Count; i++)
        {
            if (chord.IsEqual(persistance._playableChords[i]))
            {
                persistance.currentChordIndex = i;
                persistance.saveToFile();
                selected = true;
                OnSelectedChodChanged?.Invoke(this, chord);
                OnCurrentChodeDidChange?.Invoke(this, chord);

                break;
            }
        }
        // Selecting an empty chord that is not in the list adds one instead, if there is room. The
        // add does not select it.
        if (!selected && chord.IsEmptyChord()) { AddChord(MidiChord.EmptyChord()); }
    }

    public IMidiChord GetCurrentMidiChord()
    {
        // Throws if the index is out of range.
        return persistance._playableChords[persistance.currentChordIndex];
    }

    public int GetCurrentMidiChordIndex()
    {
        return persistance.currentChordIndex;
    }
}
