using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Pointer state by pointer id, the ids being those of PointerEventData.pointerId: -1 for the
    /// left mouse button, a touch's finger id for touches.
    /// </summary>
    public class InputService : Service {
        public const int k_mousePointerId = -1;

        public static bool IsPointerActive(int pointerId) {
            if (pointerId == k_mousePointerId) {
                return Input.GetMouseButton(0);
            }

            Touch touch;
            return TryGetTouch(pointerId, out touch);
        }

        public static Vector2 GetPointerPosition(int pointerId) {
            if (pointerId == k_mousePointerId) {
                return Input.mousePosition;
            }

            Touch touch;
            return TryGetTouch(pointerId, out touch) ? touch.position : Vector2.zero;
        }

        static bool TryGetTouch(int fingerId, out Touch touch) {
            for (int i = 0; i < Input.touchCount; ++i) {
                touch = Input.GetTouch(i);
                if (touch.fingerId == fingerId) {
                    return true;
                }
            }

            touch = default(Touch);
            return false;
        }
    }
}
