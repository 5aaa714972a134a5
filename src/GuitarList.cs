using GuitarApplication;
using JetBrains.Annotations;
using BRAROTIA.Guitar.Quality;
using Store;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class GuitarList : MonoBehaviour
{
	public Material cellBackgroundBlurMaterial;
	public Button unlockAllButton;

	private CameraBlur _cameraBlur;
	private OnCameraBlurRenderImage _blurHandler;
	
	// Use this for initialization
	void Start () {
		QualityManager qualityManager = ApplicationGraph.GetQualityManager();
		
		// The blur hookup is skipped entirely on the Rugged quality option, so the cell material
		// keeps whatever screen texture it already had.
		if (qualityManager.GetQualityOption() != QualityOption.Rugged)
		{
			// The property ID is looked up once here so the per-frame blur callback does not hash
			// the name on every render.
			int screentTextureId = Shader.PropertyToID("_ScreenTexture");
			
			ApplicationRouter router = ApplicationGraph.GetApplicationRouter();

			// The handler is removed in OnDestroy, so the blur object does not keep this component.
			_cameraBlur = router.GetBlurObject().cameraBlur;
			_blurHandler = (originalTex, blurTex, blurActive) =>
			{
				// When blur is inactive the unblurred frame is used, so the cell background still
				// tracks the screen.
				cellBackgroundBlurMaterial.SetTexture(screentTextureId, blurActive ? blurTex : originalTex);
			};
			_cameraBlur.onCameraBlurRenderImage += _blurHandler;
		}

		InAppManager inappMananger = ApplicationGraph.GetInappManager();
		// Initial visibility follows subscription state; the delegates below keep it in sync
		// afterwards.
		unlockAllButton.gameObject.SetActive(!inappMananger.IsSubscribe());

		inappMananger.OnInAppsLockedDelegate += id =>
		{
			// A lock event alone does not show the button; the subscription must also be gone.
			if (!inappMananger.IsSubscribe())
			{
				unlockAllButton.gameObject.SetActive(true);
			}
		};

		inappMananger.OnInAppsUnlockedDelegate += id =>
		{
			if (inappMananger.IsSubscribe())
			{
				unlockAllButton.gameObject.SetActive(false);
			}
		};
	}

	void OnDestroy()
	{
		if (_cameraBlur != null)
			_cameraBlur.onCameraBlurRenderImage -= _blurHandler;
	}

	/// <summary>
	/// Invoked from UI event bindings, not from code.
	/// </summary>
	[UsedImplicitly]
	public void closeButtonClick()
	{
		ApplicationGraph.GetApplicationRouter().RouteFreeModeFromGuitarList();
	}

	[UsedImplicitly]
	public void unlockButtonClick()
	{
		ApplicationGraph.GetApplicationRouter().RouteToStoreFromClickUnlockAllOnGuitarList();
	}
}
