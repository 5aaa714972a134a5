/*
 * Drives the arpeggio play screen. On enable it builds an ArpeggiosEngine over the shared sampling
 * synth, subscribes to each fretboard's trigger event and numbers the fretboards. It also applies
 * the current orientation and selected guitar to the visuals. A fretboard trigger plays the note
 * through the engine and starts the matching string oscillating. Later orientation and guitar
 * changes arrive as events and re-run the same sync methods used at enable, and OnDisable removes
 * each handler that OnEnable added. SetNeckPosition scrolls the neck by a distance chosen from the
 * screen aspect ratio.
 */
using AssetBundles.GuitarSkin;
using UnityEngine;

namespace BRAROTIA.Guitar.GuitarStyle
{
    public class ArpeggiosScreen : MonoBehaviour
    {
        [SerializeField] private GuitarHolder _guitarHolder = null;
        [SerializeField] private GameObject _backgroundContainer = null;
        [SerializeField] private SpriteRenderer _backgroundRenderer = null;
        [SerializeField] private SpriteRenderer _soundboxRenderer = null;
        [SerializeField] private Transform _neckTransform = null;
        [SerializeField] private float _neckStartPosX;
        /// <summary>
        /// Local x of the neck when SetNeckPosition gets 0; larger positions move the neck toward
        /// negative x.
        /// </summary>
        [SerializeField] private float _neckMaxDistanceDefault;
        /// <summary>
        /// One scroll distance per aspect band; GetNeckMaxDistance picks one of the three on every
        /// call, so the choice follows the current screen size.
        /// </summary>
        [SerializeField] private float _neckMaxDistance19By9;
        [SerializeField] private float _neckMaxDistance4By3;
        /// <summary>
        /// Element 0 is the first fret; the other elements are numbered in reverse array order,
        /// both in OnEnable and in SyncUiWithGuitar.
        /// </summary>
        [SerializeField] private ArpeggiosFretboard[] _fretboards;
        /// <summary>
        /// Indexed by the string index from fretboard triggers, and paired index by index with the
        /// skin's string sprites.
        /// </summary>
        [SerializeField] private GuitarString[] _guitarStrings;
        private UserSettings _userSettings;

        private ArpeggiosEngine _arpeggiosEngine;

        private void OnEnable()
        {
            _userSettings = GuitarApplication.ApplicationGraph.GetUserSettings();
            var samplingSynthUnit = GuitarApplication.ApplicationGraph.GetMusicGamingAudioEngine().GetSamplingSynthUnit();
            // A new engine is built on every enable, over the synth unit obtained from the
            // application graph.
            _arpeggiosEngine = new ArpeggiosEngine(samplingSynthUnit);

            //register for trigger
            for (int index = 0; index < _fretboards.Length; index++)
            {
                // Handlers are added once per enable and removed in OnDisable, so each trigger
                // reaches OnFretboardCellTriggered once.
                _fretboards[index].enabled = true;
                _fretboards[index].FretboardTriggered += OnFretboardCellTriggered;
            }

            //set position and order
            _fretboards[0].SetFretIndex(0); //first
            // The remaining fretboards get descending fret numbers. With 13 fretboards, element 1
            // gets 12 and element 12 gets 1.
            for (int index = 1; index < _fretboards.Length; index++)
            {
                _fretboards[index].SetFretIndex(_fretboards.Length - index);
            }

            //ui sync and notifications
            _userSettings.GameOrientationChanged += UserSettingsOnGameOrientationChanged;
            var orientation = _userSettings.GetGameOrientation();
            // Applied at once so the screen matches the stored setting before any change event
            // arrives.
            SyncUiWithGameOrientation(orientation);

            _guitarHolder.OnSelectedGuitarChanged += GuitarHolderOnOnSelectedGuitarChanged;
            var guitar = _guitarHolder.selectedGuitar;
            // Synced at once with the guitar that is already selected.
            SyncUiWithGuitar(guitar);
        }

        private void OnDisable()
        {
            //unregister for trigger
            for (int index = 0; index < _fretboards.Length; index++)
            {
                _fretboards[index].FretboardTriggered -= OnFretboardCellTriggered;
            }
            _userSettings.GameOrientationChanged -= UserSettingsOnGameOrientationChanged;
            _guitarHolder.OnSelectedGuitarChanged -= GuitarHolderOnOnSelectedGuitarChanged;
        }

        public void SetNeckPosition(float position)
        {
            // Position is a fraction of the neck's travel. With a start of 2 and a max distance of
            // 10, position 0.5 gives x = 2 - 5 = -3.
            var targetPosition = _neckStartPosX - GetNeckMaxDistance() * position;
            // Only x changes; the local y and z are kept.
            var pos = _neckTransform.localPosition;
            pos.x = targetPosition;
            _neckTransform.localPosition = pos;
        }

        private float GetNeckMaxDistance()
        {
            var screenAspectRatio = (float)Screen.width / Screen.height;
            // An aspect ratio of 2 or wider uses the 19By9 distance, 1.4444444 or narrower uses
            // the 4By3 distance, and anything between uses the default. For example, 1920x1080
            // gives 1.78, so the default is used.
            if (screenAspectRatio >= 2f)
            {
                return _neckMaxDistance19By9;
            }
            else if (screenAspectRatio <= 1.4444444f)
            {
                return _neckMaxDistance4By3;
            }
            else
            {
                return _neckMaxDistanceDefault;
            }
        }

        private void UserSettingsOnGameOrientationChanged(UserSettings.GameOrientation gameOrientation)
        {
            SyncUiWithGameOrientation(gameOrientation);
        }

        private void GuitarHolderOnOnSelectedGuitarChanged(IGuitar guitar)
        {
            SyncUiWithGuitar(guitar);
        }

        private void SyncUiWithGuitar(IGuitar guitar)
        {
            // The soundbox position is set at once, while the sprites are assigned inside the skin
            // callback.
            _soundboxRenderer.transform.localPosition = guitar.GetArpeggiosSoundboxPosition();
            guitar.GetSkinProxy().GetSkin((skin, success) =>
            {
                _backgroundRenderer.sprite = skin.GetGuitarBackground();
                _soundboxRenderer.sprite = skin.GetGuitarSoundbox();

                var fretboardIndicatorSprite = skin.GetFretboardIndicator();
                ArpeggiosStyleSkin arpeggiosStyleSkin = skin.GetArpeggiosStyleSkin();
                // The first fretboard gets its own sprite; every other fretboard shares the
                // repeatable sprite.
                _fretboards[0].SetFretboardSprite(arpeggiosStyleSkin.FirstFretboardSprite);
                for (int index = 1; index < _fretboards.Length; index++)
                {
                    var fretboard = _fretboards[index];
                    fretboard.SetFretboardSprite(arpeggiosStyleSkin.RepeatableFretboardSprite);
                    // Uses the same fret number as OnEnable assigns. Fret 12 gets two indicator
                    // sprites, frets 3, 5, 7, 9, 15, 17 and 19 get one, and every other fret gets
                    // none.
                    switch (_fretboards.Length - index)
                    {
                        case 12:
                            fretboard.SetFretboardIndicators(fretboardIndicatorSprite, fretboardIndicatorSprite);
                            break;
                        case 3:
                        case 5:
                        case 7:
                        case 9:
                        case 15:
                        case 17:
                        case 19:
                            fretboard.SetFretboardIndicators(fretboardIndicatorSprite, null);
                            break;
                        default:
                            fretboard.SetFretboardIndicators(null, null);
                            break;
                    }
                }

                Sprite[] strings = skin.GetStrings();
                Sprite stringShadow = skin.GetStringShadow();
                // Strings and sprites are matched by index, so the skin must supply at least as
                // many string sprites as there are GuitarString objects. All strings share one
                // shadow sprite.
                for (int index = 0; index < _guitarStrings.Length; index++)
                {
                    _guitarStrings[index].ChangeStringAsset(strings[index]);
                    _guitarStrings[index].ChangeStringShadowAsset(stringShadow);
                }
            });
        }

        private void SyncUiWithGameOrientation(UserSettings.GameOrientation gameOrientation)
        {
            // The rotation is copied, changed and written back as a whole.
            var backgroundContainerRotation = _backgroundContainer.transform.rotation;
            // Left-handed mirrors the background by a 180-degree turn about y and puts the first
            // fretboard at z order 5; otherwise there is no rotation and the z order is -5.
            if (gameOrientation == UserSettings.GameOrientation.LeftHanded)
            {
                backgroundContainerRotation.eulerAngles = new Vector3(0, 180, 0);
                _fretboards[0].SetZOrder(5);
            }
            else
            {
                backgroundContainerRotation.eulerAngles = new Vector3(0, 0, 0);
                _fretboards[0].SetZOrder(-5);
            }
            _backgroundContainer.transform.rotation = backgroundContainerRotation;
        }

        private void OnFretboardCellTriggered(int stringIndex, int fretIndex)
        {
            // stringIndex must be a valid index into _guitarStrings.
            _arpeggiosEngine.Play(stringIndex, fretIndex);
            _guitarStrings[stringIndex].StartOscillation();
        }
    }
}
