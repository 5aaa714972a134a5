// Stand-in for Unity UI Extensions' HorizontalScrollSnap (page holder; GoToScreen raises OnSelectionChangeEndEvent;
// a drag turns one page, as the snap does once it settles).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour, IDragHandler
    {
        public class SelectionChangeEndEvent : UnityEvent<int> { }
        public SelectionChangeEndEvent OnSelectionChangeEndEvent = new SelectionChangeEndEvent();
        public int CurrentPage { get; private set; }

        public void GoToScreen(int screenIndex)
        {
            CurrentPage = screenIndex;
            OnSelectionChangeEndEvent.Invoke(screenIndex);
        }

        public void UpdateLayout() { }

        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.delta.x < 0) GoToScreen(Mathf.Min(CurrentPage + 1, transform.childCount - 1));
            else if (eventData.delta.x > 0) GoToScreen(Mathf.Max(CurrentPage - 1, 0));
        }
    }
}
