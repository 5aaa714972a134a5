using UnityEngine;

public interface IGuitarCellHandler {
	/// <summary>
	/// Sets the number of pages the cells are spread over.
	/// </summary>
	void SetupNbPage(int nbPage);
}
