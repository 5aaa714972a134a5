/*
 * Menu handlers for the main demo scene: each public method loads one demo scene through Router.
 * UsedImplicitly tells JetBrains analysis that the methods are called without a direct code
 * reference.
 */
using JetBrains.Annotations;
using UnityEngine;
namespace BRAROTIA.Core.Demo
{
    public class MainDemoSceen : MonoBehaviour
    {
        [UsedImplicitly]
        public void OnAdsButtonClicked()
        {
            Router.GoToAdsDemoScreen();
        }
        
        [UsedImplicitly]
        public void OnAudioDemoClicked()
        {
            Router.GoToAudioDemoScreen();
        }
        
        [UsedImplicitly]
        public void OnGameEventDemoClicked()
        {
            Router.GoToGameEventDemoScreen();
        }
        
        [UsedImplicitly]
        public void OnInAppDemoClicked()
        {
            Router.GoToInAppDemoScreen();
        }
        
        [UsedImplicitly]
        public void OnSafeAreaDemoClicked()
        {
            Router.GoToSafeAreaDemoScreen();
        }
    }
}
