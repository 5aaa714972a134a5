/*
 * Contract that lets a guitar list cell be filled and its clicks observed.
 */
using System;
using UnityEngine;

public interface IGuitarCell
{
	event Action onCellClick;

	void SetGuitarName(string text);

	void SetGuitarSprite(Sprite sprite);

	void SetStatusText(string text);

	void SetVisibleIcon(GuitarCellIcon icon);
}
