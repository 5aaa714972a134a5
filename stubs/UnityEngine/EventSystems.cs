// Stand-in for Unity's UnityEngine.EventSystems (pointer handler interfaces; the host calls them directly).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData { }

    /// <summary>
    /// Only delta and position exist here. Unity's PointerEventData also has button, clickCount and
    /// more.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 delta { get; set; }
        public Vector2 position { get; set; }
    }
}
