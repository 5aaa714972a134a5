using UnityEngine;

public interface IGuitarCellPresenterInstantiator {

	/// <summary>
	/// Returns a presenter already bound to the guitar passed.
	/// </summary>
	IGuitarCellPresenter InstantiatePresenter (IGuitar guitar);
}
