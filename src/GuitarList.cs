/*
 * Drives the guitar list screen. On start it feeds the blur camera's output into the cell
 * background material, unless the quality option is Rugged. It shows the unlock-all button only
 * while the user has no subscription and checks the subscription again on each lock or unlock
 * event. Its buttons route back to free mode or to the store.
 */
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
	
	// Use this for initialization
	void Start () {
		QualityManager qualityManager = ApplicationGraph.GetQualityManager();
		
		if (qualityManager.GetQualityOption() != QualityOption.Rugged)
		{
			int screenTextureId = Shader.PropertyToID("_ScreenTexture");
			
			ApplicationRouter router = ApplicationGraph.GetApplicationRouter();

			router.GetBlurObject().cameraBlur.onCameraBlurRenderImage += (originalTex, blurTex, blurActive) =>
			{
				// Uses the blurred texture only while blur is active, and otherwise the unblurred
				// screen image.
				cellBackgroundBlurMaterial.SetTexture(screenTextureId, blurActive ? blurTex : originalTex);
			};
		}

		InAppManager inAppManager = ApplicationGraph.GetInappManager();
		unlockAllButton.gameObject.SetActive(!inAppManager.IsSubscribe());

		inAppManager.OnInAppsLockedDelegate += id =>
		{
			if (!inAppManager.IsSubscribe())
			{
				unlockAllButton.gameObject.SetActive(true);
			}
		};

		inAppManager.OnInAppsUnlockedDelegate += id =>
		{
			if (inAppManager.IsSubscribe())
			{
				unlockAllButton.gameObject.SetActive(false);
			}
		};
	}

	[UsedImplicitly]
	public void closeButtonClick()
	{
		ApplicationGraph.GetApplicationRouter().RouteToFreeModeFromGuitarList();
	}

	[UsedImplicitly]
	public void unlockButtonClick()
	{
		ApplicationGraph.GetApplicationRouter().RouteToStoreFromClickUnlockAllOnGuitarList();
	}
}
