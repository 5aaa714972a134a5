/*
 * On Awake, makes sure the canvas has a CanvasScaler and sets it to scale from a fixed landscape
 * reference resolution, matching width or height.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
public class iOSCanvasScaler : MonoBehaviour {

	public InterfaceIdiomEditor interfaceIdiomEditor;

	public CanvasScaler CanvasScaler
	{
		get {
			return gameObject.GetComponent<CanvasScaler> ();
		}
	}

	void Awake()
	{
		UpdateUI ();
	}

	void UpdateUI()
	{
		CanvasScaler canvasScaler = gameObject.GetComponent<CanvasScaler> ();
		// Adds a scaler when none is present, since RequireComponent only guarantees a Canvas.
		if (canvasScaler == null)
			canvasScaler = gameObject.AddComponent<CanvasScaler> ();

		canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
		canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
		canvasScaler.referencePixelsPerUnit = 100.0f;

		canvasScaler.referenceResolution = new Vector2 (2208, 1242);
	}
}
