/*
 * Loads both preferences once in the constructor. A missing file or an unreadable line falls back
 * to right-handed and chords. Each setter writes both values back as enum names, orientation first
 * and style second, before raising its change event.
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The user's play preferences (hand and play style), kept in a small text file, one value a line.
/// </summary>
public class UserSettings
{
    public enum GameOrientation
    {
        LeftHanded,
        RightHanded
    }

    public enum GuitarStyle
    {
        Chords,
        Arpeggios
    }

    public event Action<GameOrientation> GameOrientationChanged;
    public event Action<GuitarStyle> GuitarStyleChanged;

    private const string FileName = "/UserSettings.txt";
    private GameOrientation _gameOrientation = GameOrientation.RightHanded;
    private GuitarStyle _guitarStyle = GuitarStyle.Chords;

    public UserSettings()
    {
        var path = Application.persistentDataPath + FileName;
        // Without a file the defaults stay; the file is first written on a setter call.
        if (!File.Exists(path)) return;
        var lines = File.ReadAllLines(path);
        _gameOrientation = Read(lines, 0, _gameOrientation);
        _guitarStyle = Read(lines, 1, _guitarStyle);
    }

    public GameOrientation GetGameOrientation()
    {
        return _gameOrientation;
    }

    public void SetGameOrientation(GameOrientation orientation)
    {
        _gameOrientation = orientation;
        Save();
        // The event fires after Save, so listeners see a persisted value; if the write throws, the
        // field already holds the new value but no event is raised.
        GameOrientationChanged?.Invoke(orientation);
    }

    public GuitarStyle GetGuitarStyle()
    {
        return _guitarStyle;
    }

    public void SetGuitarStyle(GuitarStyle style)
    {
        _guitarStyle = style;
        Save();
        GuitarStyleChanged?.Invoke(style);
    }

    private void Save()
    {
        File.WriteAllLines(Application.persistentDataPath + FileName,
            new[] {_gameOrientation.ToString(), _guitarStyle.ToString()});
    }

    private static T Read<T>(string[] lines, int index, T fallback) where T : struct
    {
        T value;
        // A missing line keeps the fallback; Enum.TryParse matches names case-sensitively and also
        // takes numeric text, e.g. "1" gives RightHanded.
        if (index < lines.Length && Enum.TryParse(lines[index].Trim(), out value))
            return value;
        return fallback;
    }
}
