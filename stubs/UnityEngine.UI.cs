// Stand-in for Unity's UI package (UnityEngine.UI and UnityEngine.EventSystems): components that
// only show, with plain fields, and pointer events that the host builds and hands to handlers.
// Button.onClick.Invoke() runs the calls that its prefab holds, then its listeners.
using UnityEngine;

namespace UnityEngine.EventSystems {
    public class PointerEventData {
        public PointerEventData(EventSystem eventSystem) { }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
    }

    public class EventSystem : MonoBehaviour { }

    public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic {
        public string text { get; set; } = "";
        public Font font { get; set; }
    }

    public class Selectable : MonoBehaviour {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable {
        [System.Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable {
        public float value { get; set; }
    }

    public class ScrollRect : MonoBehaviour {
        public float horizontalNormalizedPosition { get; set; }
    }
}
