/*
 * Forwards Unity EventSystem click, down and up callbacks on this GameObject to C# events, so
 * other scripts can react without implementing the handler interfaces themselves.
 */
namespace Goth
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    public sealed class ObjectHighlightInputCapture : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        public delegate void PointerDelegate(PointerEventData eventData);

        public event PointerDelegate PointerClick;
        public event PointerDelegate PointerDown;
        public event PointerDelegate PointerUp;

        public void OnPointerClick(PointerEventData eventData)
        {
            // The null check is needed because raising an event with no subscribers throws a
            // NullReferenceException.
            if (PointerClick != null)
            {
                PointerClick(eventData);
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (PointerDown != null)
            {
                PointerDown(eventData);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (PointerUp != null)
            {
                PointerUp(eventData);
            }
        }
    }
}
