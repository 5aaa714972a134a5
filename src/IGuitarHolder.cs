/*
 * Holds all guitars and the selected one, and announces selection changes.
 */
using System;
using System.Collections.Generic;

public interface IGuitarHolder
{
    List<IGuitar> allGuitars { get; }
    IGuitar selectedGuitar { get; }
    void SetSelectedGuitar(IGuitar guitar);
    event Action<IGuitar> OnSelectedGuitarChanged;
}
