// Stand-in for Unity UI Extensions' HorizontalScrollSnap (page holder; GoToScreen raises OnSelectionChangeEndEvent).
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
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
    }
}
