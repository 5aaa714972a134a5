using UnityEngine;

public interface IGuitarCellPresenter {
	void SetGuitar (IGuitar guitar);
	/// <summary>
	/// Refreshes the cell from the guitar last set.
	/// </summary>
	void UpdateUI ();
}
