/*
 * Describes a selectable guitar: its file path, names, premium flag, selection image, skin
 * reference and proxy, and the position of its arpeggio soundbox.
 */
using AssetBundles.GuitarSkin;
using UnityEngine;

public interface IGuitar
{
    string FilePath { get; }
    string GuitarName { get; }
    bool IsPremium { get; }
    string PreviewName { get; }
    Sprite GuitarSelectionCellImage { get; }
    SkinReference SkinReference { get; }

    IGuitarSkinProxy GetSkinProxy();
    void SetupSkinProxy(IGuitarSkinProxy proxy);
    Vector2 GetArpeggiosSoundboxPosition();
}
