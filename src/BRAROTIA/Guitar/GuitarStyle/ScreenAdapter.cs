/*
 * Keeps one of the chords and arpeggios screens active according to the user's guitar style. The
 * style is applied on enable and again on each style-change event. On disable the adapter
 * unsubscribes and deactivates both screens, checking each for null first.
 */
using UnityEngine;

namespace BRAROTIA.Guitar.GuitarStyle
{
    public class ScreenAdapter : MonoBehaviour
    {
        [SerializeField] private GameObject _chordsScreen = null;
        [SerializeField] private GameObject _arpeggiosScreen = null;
        
        private UserSettings _userSettings;

        private void OnEnable()
        {
            _userSettings = GuitarApplication.ApplicationGraph.GetUserSettings();
            // Subscribes before reading the current style, then applies that style directly, so
            // the screen is right without waiting for an event.
            _userSettings.GuitarStyleChanged += UserSettingsOnGuitarStyleChanged;
            var guitarStyle = _userSettings.GetGuitarStyle();
            AdaptScreenToCurrent(guitarStyle);
        }

        private void OnDisable()
        {
            _userSettings.GuitarStyleChanged -= UserSettingsOnGuitarStyleChanged;

            if (_chordsScreen != null)
            {
                _chordsScreen.SetActive(false);
            }
            if (_arpeggiosScreen != null)
            {
                _arpeggiosScreen.SetActive(false);
            }
        }

        private void UserSettingsOnGuitarStyleChanged(UserSettings.GuitarStyle guitarStyle)
        {
            AdaptScreenToCurrent(guitarStyle);
        }
        
        private void AdaptScreenToCurrent(UserSettings.GuitarStyle guitarStyle)
        {
            // Only Chords selects the chords screen; every other style value falls through to the
            // arpeggios screen.
            switch (guitarStyle)
            {
                case UserSettings.GuitarStyle.Chords:
                    _chordsScreen.SetActive(true);
                    _arpeggiosScreen.SetActive(false);
                    break;
                default:
                    _chordsScreen.SetActive(false);
                    _arpeggiosScreen.SetActive(true);
                    break;
            }
        }
    }
    
}
