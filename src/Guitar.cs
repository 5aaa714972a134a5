/*
 * Holds one guitar's settings as a Unity asset created from the asset menu: a serialized name,
 * file path, preview name, premium flag, skin reference, picker image and two soundbox offsets,
 * all exposed read-only through IGuitar. The skin proxy is attached at runtime through
 * SetupSkinProxy and is not serialized, so GetSkinProxy returns null until it is set. The
 * isSelected flag is in-memory state that raises OnGuitarSelected when it changes.
 */
using System;
using AssetBundles.GuitarSkin;
using UnityEngine;
using UnityEngine.Purchasing;

[CreateAssetMenu]
public class Guitar : ScriptableObject, IGuitar
{
    IGuitarSkinProxy _skinProxy;
    
    [SerializeField] Vector2 _arpeggiosSoundboxXOffset;
    [SerializeField] Vector2 _chordsSoundboxXOffset;
    
    [SerializeField] string filePath;
    [SerializeField] string guitarName;
    [SerializeField] bool isPremium;
    [SerializeField] SkinReference skinReference;
    [SerializeField] Sprite guitarSelectionCellImage;
    [SerializeField] string previewName;

    bool _isSelected;

    public void SetupSkinProxy(IGuitarSkinProxy proxy)
    {
        _skinProxy = proxy;
    }

    public IGuitarSkinProxy GetSkinProxy()
    {
        return _skinProxy;
    }
    
    public Vector2 GetArpeggiosSoundboxPosition()
    {
        return _arpeggiosSoundboxXOffset;
    }
    
    public Vector2 GetChordsSoundboxPosition()
    {
        return _chordsSoundboxXOffset;
    }
    
    // --------------------- Implement IGuitar members

    public event Action<bool> OnGuitarSelected;

    public string FilePath
    {
        get { return filePath; }
    }

    public string GuitarName
    {
        get { return guitarName; }
    }

    public bool IsPremium
    {
        get { return isPremium; }
    }

    public SkinReference SkinReference
    {
        get { return skinReference; }
    }

    public Sprite GuitarSelectionCellImage
    {
        get { return guitarSelectionCellImage; }
    }

    public string PreviewName
    {
        get { return previewName; }
    }

    [HideInInspector]
    public bool isSelected
    {
        get { return _isSelected; }
        // Raises OnGuitarSelected only when the value actually changes, so setting true twice
        // fires once; GuitarHolder sets this flag on every guitar each time it selects one.
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                if (OnGuitarSelected != null) OnGuitarSelected(_isSelected);
            }
        }
    }
}
