/*
 * Turns pointer enter and pointer down into a single string-touched event per contact, carrying
 * the configured string and its index. Pointer exit and pointer up clear the latch, so the next
 * enter or press fires again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRAROTIA.Guitar.GuitarStyle
{
    /// <summary>
    /// Class to manage onclick trigger to the GuitarString
    /// </summary>
    public class ChordsStringCell : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [SerializeField] private GuitarString _guitarString;
        [SerializeField] private int _stringIndex;
        private bool _triggered;

        public event OnStringTouched OnStringTouchedDelegate;
        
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
            // Enter and down can both arrive for one touch; the flag limits that touch to one
            // event until exit or up.
            if (_triggered)
                return;
            _triggered = true;
            OnStringTouchedDelegate?.Invoke(_guitarString, _stringIndex);
        }

        private void OnPointerUntriggered()
        {
            _triggered = false;
        }

        public delegate void OnStringTouched(GuitarString touchedString, int stringIndex);
    }
}
