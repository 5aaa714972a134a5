/*
 * Connects the free-mode arpeggio HUD to two event sources. Moves of the neck slider are passed to
 * the arpeggio screen as a neck position, and changes to the game orientation setting realign the
 * bottom bar. Awake subscribes to both sources and applies the current orientation once, and
 * OnDestroy removes both subscriptions.
 */
using BRAROTIA;
using BRAROTIA.Guitar.GuitarStyle;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace BRAROTIA.Guitar.FreeMode
{
    public class ArpeggiosHud : MonoBehaviour
    {
        [SerializeField]
        private NeckSlider _neckSlider;
        [SerializeField]
        private ArpeggiosScreen _arpeggiosScreen;
        [SerializeField]
        private HorizontalLayoutGroup _bottomBarLayout;

        private UserSettings _userSettings;

        private void Awake()
        {
            _userSettings = GuitarApplication.ApplicationGraph.GetUserSettings();

            // Register user settings handlers
            _userSettings.GameOrientationChanged += UserSettingsGameOrientationChanged;

            // Register NeckSlider handler
            _neckSlider.ValueChanged += NeckSliderOnValueChanged;
            // Gets last settings and syncs screen
            UserSettings.GameOrientation gameOrientation = _userSettings.GetGameOrientation();
            // Applies the orientation that is already stored, so the bar is aligned before any
            // change event arrives.
            SyncGuitarHudOrientation(gameOrientation);
        }

        private void OnDestroy()
        {
            // Unregister listeners
            _neckSlider.ValueChanged -= NeckSliderOnValueChanged;
            _userSettings.GameOrientationChanged -= UserSettingsGameOrientationChanged;
        }

        private void NeckSliderOnValueChanged(float newValue)
        {
            // The value is passed on unchanged, because NeckSlider has already inverted it for
            // left-handed play.
            _arpeggiosScreen.SetNeckPosition(newValue);
        }


        private void UserSettingsGameOrientationChanged(UserSettings.GameOrientation orientation)
        {
            SyncGuitarHudOrientation(orientation);
        }

        private void SyncGuitarHudOrientation(UserSettings.GameOrientation orientation)
        {
            // Left-handed pushes the bar's children to the left edge, and any other orientation
            // value aligns them to the right.
            if (orientation == UserSettings.GameOrientation.LeftHanded)
            {
                _bottomBarLayout.childAlignment = TextAnchor.MiddleLeft;
                return;
            }
            _bottomBarLayout.childAlignment = TextAnchor.MiddleRight;
        }
    }
}
