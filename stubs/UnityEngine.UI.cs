// Stand-in for Unity's UI package (UnityEngine.UI and UnityEngine.EventSystems): components that
// only show, with plain fields, and pointer events that the host builds and hands to handlers.
// Button.onClick.Invoke() calls its listeners.
using UnityEngine;

namespace UnityEngine.EventSystems {
    public class BaseEventData { }

    public class PointerEventData : BaseEventData {
        public PointerEventData(EventSystem eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public class EventSystem : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}
