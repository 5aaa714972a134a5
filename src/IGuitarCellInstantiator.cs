using UnityEngine;

public interface IGuitarCellInstantiator {

	/// <summary>
	/// Each call yields a new cell.
	/// </summary>
	IGuitarCell InstantiateCell ();
}
