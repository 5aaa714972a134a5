/*
 * Keeps the set of guitar assets and the index of the selected one, persisted as plain text in
 * GuitarHolder.dat under the persistent data path. On enable, the index is read once per instance
 * through the nested Storage class, and the selection flags on the guitars are brought in line
 * with it. SetSelectedGuitar changes the index; it saves the file and raises
 * OnSelectedGuitarChanged only when the index moves.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

[CreateAssetMenu]
public class GuitarHolder : RuntimeSet<Guitar>, IGuitarHolder
{
    public const int defaultGuitarIndex = 0;

    public List<IGuitar> allGuitars
    {
        get
        {
            // Built from Items on first read and then reused, so it reflects the items present at
            // that moment.
            if (_allGuitars != null)
            {
                return _allGuitars;
            }
            _allGuitars = Items.Select(c => (IGuitar) c).ToList();
            return _allGuitars;
        }
    }

    List<IGuitar> _allGuitars;
    public int selectedIndex;

    private Storage _storage;

    private void OnEnable()
    {
        if (_storage == null)
        {
            _storage = new Storage();
            _storage.Load(this);
        }
        // The guitar passed is the one at the loaded index, so no save or event happens here; only
        // the isSelected flags are updated.
        SetSelectedGuitar(selectedGuitar);
    }

    public void Save()
    {
        _storage.Save(this);
    }

    private class Storage
    {
        public void Load(GuitarHolder guitarHolder)
        {
            if (File.Exists(Application.persistentDataPath + "/GuitarHolder.dat"))
            {
                using (var reader = new StreamReader(File.Open(Application.persistentDataPath + "/GuitarHolder.dat", FileMode.Open)))
                {
                    int selectedIndex;
                    // Parsed with the invariant culture and range-checked: with three items, a
                    // file containing 2 selects index 2, while 5, -1 or non-numeric text fall
                    // through to index 0.
                    if (int.TryParse(reader.ReadToEnd(), NumberStyles.Integer, CultureInfo.InvariantCulture, out selectedIndex)
                        && selectedIndex >= 0 && selectedIndex < guitarHolder.Items.Count)
                    {
                        guitarHolder.selectedIndex = selectedIndex;
                        return;
                    }
                }
            }
            guitarHolder.selectedIndex = defaultGuitarIndex;
        }

        public void Save(GuitarHolder guitarHolder)
        {
            using (var writer = new StreamWriter(File.Create(Application.persistentDataPath + "/GuitarHolder.dat")))
            {
                writer.Write(guitarHolder.selectedIndex.ToString(CultureInfo.InvariantCulture));
            }
        }
    }

    public IGuitar selectedGuitar
    {
        get { return Items[selectedIndex]; }
    }

    public event Action<IGuitar> OnSelectedGuitarChanged;
    
    public void SetSelectedGuitar(IGuitar guitar)
    {
        if(!(guitar is Guitar))
        {
            return;
        }
        var guitarToSelect = guitar as Guitar;

        int indexToSelect = 0;
        for (var i = 0; i < Items.Count; i++)
        {
            var currentGuitar = Items[i];
            if (currentGuitar != guitarToSelect)
            {
                currentGuitar.isSelected = false;
            }
            else
            {
                indexToSelect = i;
            }
        }
        guitarToSelect.isSelected = true;
        // Re-selecting the current guitar still refreshes the flags but skips the save and the
        // event.
        if (indexToSelect != selectedIndex)
        {
            selectedIndex = indexToSelect;
            Save();
            if (OnSelectedGuitarChanged != null) OnSelectedGuitarChanged(guitarToSelect);
        }
    }
}
