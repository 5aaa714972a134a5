/*
 * Implements a horizontal slider whose thumb is dragged by its handle and whose value, from 0 to
 * 1, is raised through ValueChanged. Awake works out the thumb's local x limits from the
 * background and handle rects, plus a factor that turns screen-pixel deltas into
 * reference-resolution units. It then applies the stored orientation. Drags are clamped to the
 * limits, and free movement between them happens only while the pointer is over the slider. In
 * left-handed orientation the background is mirrored and the reported value is inverted, so it is
 * measured from the right end.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRAROTIA.Guitar.FreeMode
{
    public class NeckSlider : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public event Action<float> ValueChanged;

        [SerializeField]
        private RectTransform _internalBackgroundTransform;
        [SerializeField]
        private RectTransform _internalHandleTransform;
        [SerializeField]
        private HandleNeckSlider _internalHandleNeckSlider;
        [SerializeField] 
        private UnityEngine.UI.CanvasScaler _canvasScaler;

        private UserSettings _userSettings;

        private float _leftLimit;
        private float _rightLimit;
        private bool _enabledDrag;
        private bool _reversedValue;
        private  float _sliderValue;

        /// <summary>
        /// Fixed at Awake from the reference width and the screen width at that moment.
        /// </summary>
        private float _scaleMultiplier;

        private void Awake()
        {
            _userSettings = GuitarApplication.ApplicationGraph.GetUserSettings();

            // Register settings listener
            _userSettings.GameOrientationChanged += UserSettingsGameOrientationChanged;

            Rect rectBackground = _internalBackgroundTransform.rect;
            Rect rectHandle = _internalHandleTransform.rect;

            _internalHandleNeckSlider.OnDragHandle += OnDragHandle;

            // These are localPosition.x values that put the handle's edge on the background's
            // edge. For example, a background xMin of -200 and a handle xMin of -20 give a left
            // limit of -180.
            _leftLimit = rectBackground.xMin - rectHandle.xMin;
            _rightLimit = rectBackground.xMax - rectHandle.xMax;

            // For example, a reference width of 1920 on a 960-pixel screen gives 2, so a 10-pixel
            // drag moves the thumb 20 units.
            _scaleMultiplier = _canvasScaler.referenceResolution.x / Screen.width;

            // Gets last settings and syncs this screen
            UserSettings.GameOrientation gameOrientation = _userSettings.GetGameOrientation();
            SyncGuitarHudOrientation(gameOrientation);
        }

        private void OnDestroy()
        {
            _internalHandleNeckSlider.OnDragHandle -= OnDragHandle;
            _userSettings.GameOrientationChanged -= UserSettingsGameOrientationChanged;
        }

        private void OnDragHandle(PointerEventData eventData)
        {
            Vector3 localPosition = _internalHandleTransform.localPosition;

            float proposedPosition = localPosition.x + eventData.delta.x * _scaleMultiplier;
            
            // Overshooting either limit snaps the thumb to that limit even while dragging is
            // disabled, so a fast drag that leaves the slider still pins the thumb to the end.
            // Between the limits, the thumb moves only while the pointer is over the slider.
            if (proposedPosition <= _leftLimit)
            {
                localPosition.x = _leftLimit;
            }
            else if (proposedPosition >= _rightLimit)
            {
                localPosition.x = _rightLimit;
            }
            else if (_enabledDrag)
            {
                localPosition.x = proposedPosition;
            }
            else
            {
                return;
            }

            _internalHandleTransform.localPosition = localPosition;

            // Normalizes the position across the travel. For example, limits of -180 and 180 with
            // x at 90 give 0.75, which is reported as 0.25 when reversed.
            float rawValue = (localPosition.x - _leftLimit) / (_rightLimit - _leftLimit);
            _sliderValue = _reversedValue ? 1 - rawValue : rawValue;

            ValueChanged?.Invoke(_sliderValue);
        }

        private void SetThumbPosition(float value)
        {
            // Values outside 0 to 1 throw ArgumentException. SyncGuitarHudOrientation only passes
            // a stored value or its inverse, both of which stay in range.
            if (value < 0 || value > 1)
            {
                throw new ArgumentException("the value must be between 0 and 1");
            }

            // Inverse of the normalization in OnDragHandle. For example, 0.75 with limits of -180
            // and 180 gives x = 90.
            float proposedPosition = _leftLimit + value * (_rightLimit - _leftLimit);
            Vector3 localPosition = _internalHandleTransform.localPosition;

            localPosition.x = proposedPosition;
            _internalHandleTransform.localPosition = localPosition;
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            // Hovering over this object enables in-range dragging in OnDragHandle, and leaving
            // disables it.
            _enabledDrag = true;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _enabledDrag = false;
        }

        private void UserSettingsGameOrientationChanged(UserSettings.GameOrientation orientation)
        {
            SyncGuitarHudOrientation(orientation);
        }

        private void SyncGuitarHudOrientation(UserSettings.GameOrientation orientation)
        {
            Vector3 scale = _internalBackgroundTransform.localScale;
            float sliderValue;

            // _sliderValue holds the reported value, so in left-handed mode the thumb's raw
            // position is its inverse. For example, a reported 0.3 places the thumb at 0.7 of the
            // travel.
            if (orientation == UserSettings.GameOrientation.LeftHanded)
            { 
                _reversedValue = true;
                scale.x = -1;
                sliderValue = 1 - _sliderValue;
            }
            else
            {
                _reversedValue = false;
                scale.x = 1;
                sliderValue = _sliderValue;
            }

            // The thumb is repositioned without raising ValueChanged, because the reported value
            // itself does not change.
            SetThumbPosition(sliderValue);
            _internalBackgroundTransform.localScale = scale;
        }
    }
}
