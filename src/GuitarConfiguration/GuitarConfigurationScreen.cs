/*
 * Drives the guitar settings screen: hand orientation and playing style stored in the user
 * settings, the chosen guitar, and whether the unlock-all button shows. Awake gathers the
 * application services, builds the preview player and the selection handler, and marks the cell of
 * the pre-selected guitar. Show and Hide switch the canvas and add or remove the in-app and
 * cell-click subscriptions, so they have to alternate for each handler to run once per event.
 * Clicking a cell plays its preview and moves the highlight only when the selection handler
 * accepts the guitar.
 */
using System;
using System.Collections.Generic;
using GuitarApplication;
using JetBrains.Annotations;
using BRAROTIA.Audio;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;
using Store;


namespace GuitarConfiguration
{
    public class GuitarConfigurationScreen : MonoBehaviour
    {
        #region Serialized

        [SerializeField]
        private Sprite _defaultImageBackground;


        [SerializeField]
        private Sprite _selectedImageBackground;


        [SerializeField]
        private Canvas _canvas;


        [SerializeField]
        private GameObject _unlockAllButton;


        [SerializeField]
        private Image _leftHandPlayerOptionImage;


        [SerializeField]
        private Image _rightHandPlayerOptionImage;


        [SerializeField]
        private GuitarHolder _guitarHolder;


        [SerializeField]
        private List<GuitarCell> _guitarCells;


        [SerializeField]
        private Image _arpeggiosGuitarStyleOptionImage;


        [SerializeField]
        private Image _chordsGuitarStyleOptionImage;

        #endregion


        private ApplicationRouter _applicationRouter;
        private InAppManager _inAppManager;
        private UserSettings _userSettings;
        private IGuitarPreviewPlayer _previewPlayer;
        private IGuitarSelectionHandler _guitarSelectionHandler;


        private void Awake()
        {
            _applicationRouter = ApplicationGraph.GetApplicationRouter();
            _userSettings = ApplicationGraph.GetUserSettings();
            _inAppManager = ApplicationGraph.GetInappManager();
            var gamingAudioEngine = ApplicationGraph.GetMusicGamingAudioEngine();
            var audioPlayer = gamingAudioEngine.GetMultiPlayerUnit().GetPlayer(0);
            // Previews play on the first player of the multi-player unit.
            _previewPlayer = new GuitarPreviewPlayer(audioPlayer);

            var samplingSynth = gamingAudioEngine.GetSamplingSynthUnit();
            // Selection and closing are delegated to this handler; the screen only reflects its
            // answers in the cell highlights.
            _guitarSelectionHandler = new GuitarSelectionHandler(_applicationRouter, _inAppManager, samplingSynth,
                _guitarHolder,
                new ErrorDisplayer());

            var guitarModel = _guitarSelectionHandler.GetPreSelectedGuitar();
            foreach (var guitarCell in _guitarCells)
            {
                var guitarCellModel = guitarCell.GetGuitarModel();
                // Each cell compares its own model to the pre-selected guitar with Equals, so the
                // highlight depends on that type's equality.
                guitarCell.SetSelectedGuitar(guitarCellModel.Equals(guitarModel));
            }
        }

        public void Show(Camera targetCamera = null)
        {
            // With no camera the canvas draws as a screen overlay; with a camera it renders
            // through that camera.
            if (targetCamera == null)
            {
                _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            }
            else
            {
                _canvas.renderMode = RenderMode.ScreenSpaceCamera;
                _canvas.worldCamera = targetCamera;
            }

            _canvas.enabled = true;
            // The UI is synced before subscribing, so it shows the current state even if no event
            // arrives while the screen is open.
            SyncUiWithCurrentHandPlayerOption();
            SyncUiWithCurrentGuitarStyleOption();
            SyncUiWithInAppManager();
            SyncUiWithGuitarChoice(_guitarSelectionHandler.GetPreSelectedGuitar());
            _inAppManager.OnInAppsLockedDelegate += SyncUiWithInAppManager;
            _inAppManager.OnInAppsUnlockedDelegate += SyncUiWithInAppManager;
            foreach (var guitarCell in _guitarCells)
            {
                guitarCell.OnGuitarCellClicked += OnGuitarCellClicked;
            }
        }

        public void Hide()
        {
            _canvas.enabled = false;
            // Hiding also stops any preview still playing.
            _previewPlayer.StopPreview();
            _inAppManager.OnInAppsLockedDelegate -= SyncUiWithInAppManager;
            _inAppManager.OnInAppsUnlockedDelegate -= SyncUiWithInAppManager;
            foreach (var guitarCell in _guitarCells)
            {
                guitarCell.OnGuitarCellClicked -= OnGuitarCellClicked;
            }
        }

        [UsedImplicitly]
        public void OnCloseClicked()
        {
            // The handler decides what closing does, including whether a guitar is loaded.
            _guitarSelectionHandler.CloseAndLoadGuitarIfNeeded();
        }

        [UsedImplicitly]
        public void OnUnlockAllClicked()
        {
            _applicationRouter.RouteToStoreFromClickUnlockAllOnGuitarConfiguration();
        }

        [UsedImplicitly]
        public void OnLeftHandPlayerOptionButtonClicked()
        {
            // Clicking the option already in effect does nothing; otherwise the setting is stored
            // and the two option images are swapped.
            if (_userSettings.GetGameOrientation() == UserSettings.GameOrientation.LeftHanded) return;
            _userSettings.SetGameOrientation(UserSettings.GameOrientation.LeftHanded);
            SyncUiWithCurrentHandPlayerOption();
        }

        [UsedImplicitly]
        public void OnRightHandPlayerOptionButtonClicked()
        {
            if (_userSettings.GetGameOrientation() == UserSettings.GameOrientation.RightHanded) return;
            _userSettings.SetGameOrientation(UserSettings.GameOrientation.RightHanded);
            SyncUiWithCurrentHandPlayerOption();
        }

        [UsedImplicitly]
        public void OnArpeggiosStyleClicked()
        {
            // Same pattern as the hand options: nothing happens when the style is already set.
            if (_userSettings.GetGuitarStyle() == UserSettings.GuitarStyle.Arpeggios) return;
            _userSettings.SetGuitarStyle(UserSettings.GuitarStyle.Arpeggios);
            SyncUiWithCurrentGuitarStyleOption();
        }

        [UsedImplicitly]
        public void OnChordsStyleClicked()
        {
            if (_userSettings.GetGuitarStyle() == UserSettings.GuitarStyle.Chords) return;
            _userSettings.SetGuitarStyle(UserSettings.GuitarStyle.Chords);
            SyncUiWithCurrentGuitarStyleOption();
        }

        private void SyncUiWithCurrentHandPlayerOption()
        {
            var handPlayerOption = _userSettings.GetGameOrientation();
            switch (handPlayerOption)
            {
                case UserSettings.GameOrientation.LeftHanded:
                    // The selected option gets the highlighted background and the other option the
                    // default one.
                    _rightHandPlayerOptionImage.sprite = _defaultImageBackground;
                    _leftHandPlayerOptionImage.sprite = _selectedImageBackground;
                    break;

                case UserSettings.GameOrientation.RightHanded:
                    _rightHandPlayerOptionImage.sprite = _selectedImageBackground;
                    _leftHandPlayerOptionImage.sprite = _defaultImageBackground;
                    break;
                default:
                    // Any orientation other than the two handled here throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void SyncUiWithCurrentGuitarStyleOption()
        {
            var guitarStyle = _userSettings.GetGuitarStyle();
            switch (guitarStyle)
            {
                case UserSettings.GuitarStyle.Arpeggios:
                    _chordsGuitarStyleOptionImage.sprite = _defaultImageBackground;
                    _arpeggiosGuitarStyleOptionImage.sprite = _selectedImageBackground;
                    break;

                case UserSettings.GuitarStyle.Chords:
                    _chordsGuitarStyleOptionImage.sprite = _selectedImageBackground;
                    _arpeggiosGuitarStyleOptionImage.sprite = _defaultImageBackground;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The unused id parameter lets this method serve both in-app delegates, and its default
        /// value lets Show call it with no argument.
        /// </summary>
        private void SyncUiWithInAppManager(string inappId = null)
        {
            // The unlock-all button shows only while IsSubscribe returns false, and it is
            // refreshed whenever in-apps lock or unlock while the screen is shown.
            _unlockAllButton.gameObject.SetActive(!_inAppManager.IsSubscribe());
        }

        /// <summary>
        /// Highlights the choice on Show, as the older guitar list may have changed the guitar.
        /// </summary>
        private void SyncUiWithGuitarChoice(IGuitar guitar)
        {
            foreach (var guitarCell in _guitarCells)
            {
                guitarCell.SetSelectedGuitar(guitarCell.GetGuitarModel().Equals(guitar));
            }
        }

        private void OnGuitarCellClicked(IGuitar guitar)
        {
            // The preview plays on every click, even when the handler refuses the selection.
            _previewPlayer.PlayPreviewForGuitar(guitar);
            // Highlights move only on a true result; on false every cell keeps its current state.
            if (_guitarSelectionHandler.HandleGuitarSelection(guitar))
            {
                foreach (var guitarCell in _guitarCells)
                {
                    var guitarCellModel = guitarCell.GetGuitarModel();
                    // Each cell is highlighted when its model equals the clicked guitar.
                    guitarCell.SetSelectedGuitar(guitarCellModel.Equals(guitar));
                }
            }
        }
    }
}
