/*
 * On Awake, makes the camera orthographic and sets its size from the iPad or iPhone value,
 * depending on the chosen interface idiom.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class iOSOrthographicCameraAdapter : MonoBehaviour {

	public InterfaceIdiomEditor interfaceIdiomEditor;
	public float iphoneCameraSize;
	public float ipadCameraSize;

	void Awake()
	{
		UpdateUI ();
	}

	void UpdateUI()
	{
		Camera thiscamera = gameObject.GetComponent<Camera> ();
		if (thiscamera == null)
			thiscamera = gameObject.AddComponent<Camera> ();

		thiscamera.orthographic = true;
			// Any idiom other than iPad uses the iPhone size.
			thiscamera.orthographicSize = interfaceIdiomEditor == InterfaceIdiomEditor.iPad ? ipadCameraSize : iphoneCameraSize;
	}

}
