/*
 * Touch or mouse target for one string: entering or pressing it raises NoteCellTriggered once
 * until the pointer leaves or lifts. Each trigger shows a half-second feedback of highlight, note
 * name, particles and an animator trigger. Its size, position, string index, masking and name
 * sprites are all set from outside through the setters. While enabled it follows the user's game
 * orientation, mirroring the name container for any orientation other than right-handed.
 */
using System;
using System.Collections;
using GuitarApplication;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRAROTIA.Guitar.GuitarStyle
{
    [RequireComponent(typeof(BoxCollider2D))]
    public class ArpeggiosNoteCell
        : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public event Action<int> NoteCellTriggered;

        [SerializeField]
        private GameObject _triggeredFeedbackContainer;

        [SerializeField]
        private SpriteRenderer _triggeredSprite;

        [SerializeField]
        private Transform _nameSpriteContainer;

        [SerializeField]
        private SpriteRenderer _nameSpriteChar1;

        [SerializeField]
        private SpriteRenderer _nameSpriteChar2;

        [SerializeField]
        private SpriteRenderer _nameSpriteChar3;

        [SerializeField]
        private float _nameSpriteCharSpacing;


        [SerializeField]
        private SpriteRenderer _nameSpriteBg;

        [SerializeField]
        private ParticleSystem _triggeredParticles;

        [SerializeField]
        private Animator _animator;

        private static readonly int HideHash = Animator.StringToHash("hide");
        private BoxCollider2D _collider;
        private int _stringIndex;
        private bool _triggered;
        private Coroutine _triggeredCoroutine;
        private UserSettings _userSettings;

        private void Awake()
        {
            // Settings are fetched here because OnEnable, which runs after Awake, reads them
            // straight away.
            _collider = GetComponent<BoxCollider2D>();
            _userSettings = ApplicationGraph.GetUserSettings();
        }

        private void OnEnable()
        {
            var orientation = _userSettings.GetGameOrientation();
            SyncUiWithGameOrientation(orientation);
            // The handler is subscribed only while the cell is enabled and removed in OnDisable,
            // so a disabled cell ignores orientation changes until it syncs again on the next
            // enable.
            _userSettings.GameOrientationChanged += UserSettingsOnGameOrientationChanged;
        }

        private void OnDisable()
        {
            _userSettings.GameOrientationChanged -= UserSettingsOnGameOrientationChanged;
        }

        private void UserSettingsOnGameOrientationChanged(UserSettings.GameOrientation gameOrientation)
        {
            SyncUiWithGameOrientation(gameOrientation);
        }

        private void SyncUiWithGameOrientation(UserSettings.GameOrientation gameOrientation)
        {
            if (gameOrientation == UserSettings.GameOrientation.RightHanded)
            {
                _nameSpriteContainer.localScale = Vector3.one;
            }
            else
            {
                _nameSpriteContainer.localScale = new Vector3(-1, 1f, 1);
            }
        }

        public void SetNoteName(Sprite char1, Sprite char2, Sprite char3)
        {
            _nameSpriteChar1.sprite = char1;
            _nameSpriteChar2.sprite = char2;
            _nameSpriteChar3.sprite = char3;
            // A null third sprite means a two-character name such as e4. The pair is placed at
            // minus and plus half the spacing so it stays centred, and the third renderer is
            // disabled. Three characters sit at -spacing, 0 and +spacing.
            if (char3 == null)
            {
                _nameSpriteChar1.transform.localPosition =
                    new Vector3(-_nameSpriteCharSpacing / 2, 0, 0);
                _nameSpriteChar2.transform.localPosition =
                    new Vector3(_nameSpriteCharSpacing / 2, 0, 0);
                // TriggeredJob enables and disables all three name renderers together, so this
                // setting lasts only until the next trigger; the null sprite keeps the slot empty
                // either way.
                _nameSpriteChar3.enabled = false;
            }
            else
            {
                _nameSpriteChar1.transform.localPosition =
                    new Vector3(-_nameSpriteCharSpacing, 0, 0);
                _nameSpriteChar2.transform.localPosition = Vector3.zero;
                _nameSpriteChar3.transform.localPosition =
                    new Vector3(_nameSpriteCharSpacing, 0, 0);
            }
        }

        public void SetOrder(int order)
        {
            var pos = transform.localPosition;
            // Depth order is carried in the local z position, while x and y are kept.
            pos.z = order;
            transform.localPosition = pos;
        }

        public void SetSize(float width, float height)
        {
            // Only the collider is resized; the sprites keep their own size.
            _collider.size = new Vector2(width, height);
        }

        public void SetLocalPos(float x, float y)
        {
            var pos = transform.localPosition;
            pos.x = x;
            pos.y = y;
            transform.localPosition = pos;
        }

        public void SetTriggeredFeedbackContainerPos(float x, float y)
        {
            var feedbackTransform = _triggeredFeedbackContainer.transform;
            var pos = feedbackTransform.localPosition;
            pos.x = x;
            pos.y = y;
            feedbackTransform.localPosition = pos;
        }

        public void SetStringIndex(int stringIndex)
        {
            _stringIndex = stringIndex;
        }

        public void SetMasked(bool masked)
        {
            // Every feedback renderer, particles included, gets the same mask mode, so the whole
            // feedback is either clipped to a sprite mask or drawn in full.
            var particlesRenderer = _triggeredParticles.GetComponent<ParticleSystemRenderer>();
            if (masked)
            {
                _triggeredSprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                particlesRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                _nameSpriteChar1.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                _nameSpriteChar2.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                _nameSpriteChar3.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                _nameSpriteBg.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }
            else
            {
                _triggeredSprite.maskInteraction = SpriteMaskInteraction.None;
                particlesRenderer.maskInteraction = SpriteMaskInteraction.None;
                _nameSpriteChar1.maskInteraction = SpriteMaskInteraction.None;
                _nameSpriteChar2.maskInteraction = SpriteMaskInteraction.None;
                _nameSpriteChar3.maskInteraction = SpriteMaskInteraction.None;
                _nameSpriteBg.maskInteraction = SpriteMaskInteraction.None;
            }
        }

        /// <summary>
        /// Entering and pressing share one path, as do leaving and releasing. The _triggered flag
        /// lets only the first of an enter and a press fire, until an exit or release clears it.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            OnPointerTriggered();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnPointerUntriggered();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPointerTriggered();
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            OnPointerUntriggered();
        }

        private void OnPointerTriggered()
        {
            // Already triggered: a press after an enter, or a repeated event, does not fire the
            // note again.
            if (_triggered)
                return;
            _triggered = true;
            if (_triggeredCoroutine != null)
            {
                // Stopping a running feedback keeps its delayed hide from cutting the new feedback
                // short, so the new one gets its full 0.5 seconds.
                StopCoroutine(_triggeredCoroutine);
            }

            _triggeredCoroutine = StartCoroutine(TriggeredJob());
        }

        private void OnPointerUntriggered()
        {
            // Clearing the flag only allows the next trigger; the feedback keeps running to its
            // end.
            _triggered = false;
        }

        private IEnumerator TriggeredJob()
        {
            // The coroutine runs to its first yield inside StartCoroutine, so listeners hear the
            // trigger at once, before the feedback appears.
            NoteCellTriggered?.Invoke(_stringIndex);
            _triggeredSprite.enabled = true;
            _nameSpriteChar1.enabled = true;
            _nameSpriteChar2.enabled = true;
            _nameSpriteChar3.enabled = true;
            _nameSpriteBg.enabled = true;
            _triggeredParticles.Play();
            // Rebind resets the animator, so the hide trigger plays from the start even if a
            // previous run was cut off.
            _animator.Rebind();
            _animator.SetTrigger(HideHash);
            yield return new WaitForSeconds(0.5f);
            _triggeredSprite.enabled = false;
            _nameSpriteChar1.enabled = false;
            _nameSpriteChar2.enabled = false;
            _nameSpriteChar3.enabled = false;
            _nameSpriteBg.enabled = false;
            // Cleared so OnPointerTriggered does not stop a finished coroutine.
            _triggeredCoroutine = null;
        }
    }
}
