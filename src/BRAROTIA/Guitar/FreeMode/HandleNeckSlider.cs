/*
 * Forwards Unity drag events on the slider's handle to OnDragHandle subscribers, which is how
 * NeckSlider learns of drags.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BRAROTIA.Guitar.FreeMode
{
    public class HandleNeckSlider : MonoBehaviour, IDragHandler
    {
        public event Action<PointerEventData> OnDragHandle;

        public void OnDrag(PointerEventData eventData)
        {
            OnDragHandle?.Invoke(eventData);
        }
    }
}
