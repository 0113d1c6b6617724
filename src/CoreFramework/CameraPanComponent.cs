/*
 * Pans a camera across a plane defined by two axis vectors when the user drags on this object's
 * collider, with optional momentum after release. Pointer events record where each pointer hits
 * the collider. Update turns the frame-to-frame change of the single active pointer's hit point
 * into a 2D delta along the axes and hands it to ApplyDrag. Drags, momentum, bound changes and
 * re-enabling clamp the shared running total m_movementTotal into the horizontal and vertical
 * bounds before moving the camera, so the total tracks how far the camera has been panned. While
 * disabled, outside movement of the camera is measured in OnEnable, and any part past the bounds
 * is undone.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CoreFramework {
    [RequireComponent(typeof(Collider))]
    public class CameraPanComponent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
        /// <summary>
        /// Number of recent per-frame deltas averaged into the release velocity.
        /// </summary>
        const int k_numAverageFrames = 5;

        [SerializeField]
        bool m_startActive = true;

        [SerializeField]
        UnityEngine.Camera m_camera;

        [SerializeField]
        Vector3 m_verticalVector = Vector3.forward;

        [SerializeField]
        Vector3 m_horizontalVector = Vector3.right;

        [SerializeField]
        RangeFloat m_verticalBounds = new RangeFloat(-1.0f, 1.0f);

        [SerializeField]
        RangeFloat m_horizontalBounds = new RangeFloat(-1.0f, 1.0f);

        /// <summary>
        /// Maps a pointer id to the last world point where that pointer hit this collider; a drag
        /// only runs while exactly one entry remains.
        /// </summary>
        Dictionary<int, Vector3> m_touchingPointers = new Dictionary<int, Vector3>();

        [SerializeField]
        float m_maxRaycastDistance = 100.0f;

        Vector2 m_velocity = Vector2.zero;
        /// <summary>
        /// Rolling window of up to k_numAverageFrames recent drag deltas, cleared whenever a new
        /// single pointer takes over.
        /// </summary>
        List<Vector2> m_previousDeltas = new List<Vector2>(k_numAverageFrames);

        /// <summary>
        /// Per-frame multiplier applied to the velocity after release; the default of zero stops
        /// momentum on the first frame, and values near 1 let it glide longer.
        /// </summary>
        [SerializeField]
        Vector2 m_dragVelocityScalar = Vector2.zero;

        /// <summary>
        /// Pan so far along the horizontal (x) and vertical (y) axes, in world units; this is what
        /// the bounds limit, not the camera's absolute position.
        /// </summary>
        Vector2 m_movementTotal = Vector2.zero;
        Transform m_cameraTransform;

        Collider m_collider;

        bool m_dragged;

        /// <summary>
        /// Id of the dragging pointer, or int.MinValue when there is none.
        /// </summary>
        int m_activePointer;

        /// <summary>
        /// Lets the first OnEnable skip the correction, since no disabled position has been
        /// recorded yet.
        /// </summary>
        bool m_firstTimeActive = true;
        Vector3 m_positionWhenDisabled;

        void Awake() {
            m_collider = GetComponent<Collider>();

            // Normalizing the axes makes the dot products below measure distances in world units,
            // so deltas and bounds share one scale.
            m_verticalVector.Normalize();
            m_horizontalVector.Normalize();

            if (m_startActive) {
                if (m_camera != null) {
                    m_cameraTransform = m_camera.transform;
                }
                SetActive(true);
            } else {
                SetActive(false);
            }
        }

        void OnEnable() {
            if (m_firstTimeActive) {
                m_firstTimeActive = false;
            } else {
                // The camera may have been moved by other code while this was disabled; that
                // movement is projected onto the axes and treated like a drag.
                Vector3 cameraMovement = m_cameraTransform.position - m_positionWhenDisabled;

                // Each axis takes the length of the movement projected on it, and the dot
                // product's sign restores the direction. For an axis of (1,0,0) and a movement of
                // (-2,0,5), x is -2.
                float x = Mathf.Abs(Vector3.Dot(m_horizontalVector, cameraMovement));
                if (Vector3.Dot(m_horizontalVector, cameraMovement) < 0.0f) {
                    x = -x;
                }

                float y = Mathf.Abs(Vector3.Dot(m_verticalVector, cameraMovement));
                if (Vector3.Dot(m_verticalVector, cameraMovement) < 0.0f) {
                    y = -y;
                }

                Vector2 movement = new Vector2(x, y);
                Vector2 unclampedMovement = movement;

                // Only the part that keeps the total inside the bounds is accepted. With
                // horizontal bounds -1 to 1, a total of 0.5 and an outside move of 2, the clamp
                // gives 1, so 0.5 is accepted and 1.5 is excess.
                movement.x = Mathf.Clamp(m_movementTotal.x + movement.x, m_horizontalBounds.Lower, m_horizontalBounds.Upper) - m_movementTotal.x;
                movement.y = Mathf.Clamp(m_movementTotal.y + movement.y, m_verticalBounds.Lower, m_verticalBounds.Upper) - m_movementTotal.y;

                m_movementTotal.x += movement.x;
                m_movementTotal.y += movement.y;

                Vector2 excess = unclampedMovement - movement;
                Vector3 position = m_horizontalVector * excess.x;
                position += m_verticalVector * excess.y;

                // The excess is subtracted so the camera ends at the bound; in the example it is
                // pulled back by 1.5 along the horizontal axis.
                m_cameraTransform.position = m_cameraTransform.position - position;
            }
        }

        void OnDisable() {
            if (m_cameraTransform != null) {
                // Saved so OnEnable can measure how far the camera moved in the meantime, and so
                // GetPositionOnAxis can work from it while disabled.
                m_positionWhenDisabled = m_cameraTransform.position;
            }
        }

        void Update() {
            if (m_dragged) {
                if (InputService.IsPointerActive(m_activePointer)) {
                    Vector3 newPosition;
                    Vector2 screenPosition = InputService.GetPointerPosition(m_activePointer);
                    // If the pointer has slid off the collider this frame, nothing moves and the
                    // stored point stays as it was.
                    if (ScreenToCollider(screenPosition, out newPosition)) {
                        Vector3 oldPosition = m_touchingPointers[m_activePointer];
                        Vector3 worldDelta = newPosition - oldPosition;

                        Vector2 delta;
                        // Projecting the world-space change of the hit point onto each axis gives
                        // the drag in pan units.
                        delta.x = Vector3.Dot(m_horizontalVector, worldDelta);
                        delta.y = Vector3.Dot(m_verticalVector, worldDelta);

                        ApplyDrag(delta);

                        m_previousDeltas.Add(delta);
                        if (m_previousDeltas.Count > k_numAverageFrames) {
                            m_previousDeltas.RemoveAt(0);
                        }

                        Vector2 newVelocity = Vector2.zero;
                        foreach (Vector2 v in m_previousDeltas) {
                            newVelocity += v;
                        }
                        // The sum is always divided by five, even when fewer deltas are stored, so
                        // right after a pointer takes over the averaged velocity is smaller; two
                        // frames of 0.1 give 0.04.
                        newVelocity *= (1.0f / k_numAverageFrames);
                        // A frame with no time passing (time scale 0) leaves no momentum.
                        m_velocity = Time.deltaTime > 0.0f ? newVelocity / Time.deltaTime : Vector2.zero;

                        Vector3 hitPos;
                        // ApplyDrag has just moved the camera, so the same screen position is
                        // raycast again to store the point under the pointer in the new view, and
                        // next frame's delta is measured from it. If it misses, the pointer is
                        // dropped.
                        if (!ScreenToCollider(screenPosition, out hitPos)) {
                            m_touchingPointers.Remove(m_activePointer);
                            UpdateActivePointer();
                        } else {
                            m_touchingPointers[m_activePointer] = hitPos;
                        }
                    }
                } else {
                    // The active pointer is no longer down, so it is removed here and
                    // UpdateActivePointer decides the next state.
                    m_touchingPointers.Remove(m_activePointer);
                    UpdateActivePointer();
                }
            } else {
                // With several pointers down no drag runs. Pointers that are no longer active are
                // pruned so that once one remains, UpdateActivePointer resumes dragging with it.
                if (m_touchingPointers.Count > 1) {
                    int[] pointerIds = m_touchingPointers.Keys.ToArray();
                    foreach (int pointerId in pointerIds) {
                        if (!InputService.IsPointerActive(pointerId)) {
                            m_touchingPointers.Remove(pointerId);
                        }
                    }

                    UpdateActivePointer();
                }

                // Momentum decays by the scalar each frame and becomes a distance when multiplied
                // by frame time; with a scalar of 0.9, velocity keeps 90% per frame.
                m_velocity.x *= m_dragVelocityScalar.x;
                m_velocity.y *= m_dragVelocityScalar.y;

                ApplyDrag(m_velocity * Time.deltaTime);
            }
        }

        public void OnPointerDown(PointerEventData eventData) {
            Vector3 position;
            if (ScreenToCollider(eventData.position, out position)) {
                // A second pointer makes the count 2, which stops the drag in UpdateActivePointer
                // until only one is left.
                m_touchingPointers[eventData.pointerId] = position;
                if (m_touchingPointers.Count == 1 && !m_dragged) {
                    m_dragged = true;
                    m_activePointer = eventData.pointerId;
                }
            } else {
                Debug.LogError("OnPointerDown called but the raycast to the collider failed");
            }
            UpdateActivePointer();
        }

        public void OnPointerUp(PointerEventData eventData) {
            if (m_touchingPointers.ContainsKey(eventData.pointerId)) {
                m_touchingPointers.Remove(eventData.pointerId);
            }
            UpdateActivePointer();
        }

        /// <summary>
        /// Enabling needs a camera: a passed camera replaces the stored one, and with none
        /// available the component logs an error and stays disabled.
        /// </summary>
        public void SetActive(bool state, UnityEngine.Camera camera = null) {
            if (state) {
                if (camera != null) {
                    m_camera = camera;
                    m_cameraTransform = m_camera.transform;
                }

                if (m_camera == null) {
                    Debug.LogError("Trying to enable CameraPanComponent with null camera");
                    enabled = false;
                } else {
                    m_cameraTransform = m_camera.transform;
                    enabled = true;
                }
            } else {
                enabled = false;
            }
        }

        /// <summary>
        /// Updates the horizontal bounds and clamps the position into the new bounds
        /// </summary>
        /// <param name="horizontalBounds">Bounds.</param>
        public void SetHorizontalBounds(RangeFloat horizontalBounds) {
            m_horizontalBounds = horizontalBounds;

            // Calculate new position shift
            // Shifts the camera by only the amount needed to bring the current total back inside
            // the new bounds.
            float positionShift = Mathf.Clamp(m_movementTotal.x, m_horizontalBounds.Lower, m_horizontalBounds.Upper) - m_movementTotal.x;

            // With a total of 0.8 and new bounds -0.5 to 0.5, the shift is -0.3, moving the camera
            // 0.3 back along the horizontal axis.
            m_movementTotal.x += positionShift;

            Vector3 position = m_horizontalVector * positionShift;

            m_cameraTransform.position = m_cameraTransform.position + position;
        }


        /// <summary>
        /// Updates the vertical bounds and clamps the position into the new bounds
        /// </summary>
        /// <param name="verticalBounds">Bounds.</param>
        public void SetVerticalBounds(RangeFloat verticalBounds) {
            m_verticalBounds = verticalBounds;

            // Calculate new position shift
            float positionShift = Mathf.Clamp(m_movementTotal.y, m_verticalBounds.Lower, m_verticalBounds.Upper) - m_movementTotal.y;

            // Same as the horizontal case, applied to the vertical axis and total.
            m_movementTotal.y += positionShift;

            Vector3 position = m_verticalVector * positionShift;

            m_cameraTransform.position = m_cameraTransform.position + position;
        }

        /// <summary>
        /// Returns the world position the camera would have if the pan sat at the given ratios of
        /// each bound range (0 lower, 1 upper), without moving anything. With horizontal bounds -1
        /// to 1 and a total of 0, the current ratio is 0.5, so a ratio of 1 adds (1 - 0.5) * 2 = 1
        /// unit along the horizontal axis.
        /// </summary>
        public Vector3 GetPositionOnAxis(float axisXRatio, float axisYRatio) {
            Vector3 position;
            if (enabled) {
                position = m_cameraTransform.position;
            } else {
                position = m_positionWhenDisabled;
            }

            Vector2 currentRatio = Vector2.zero;
            float offsetX = 0.0f;
            float offsetY = 0.0f;

            // An axis whose range has no positive length is left where it is, which also avoids
            // dividing by zero.
            if (m_horizontalBounds.Length() > 0) {
                // The ratio is measured from the lower bound, as a drag keeps the total between
                // the bounds.
                currentRatio.x = (m_movementTotal.x - m_horizontalBounds.Lower) / m_horizontalBounds.Length();

                offsetX = (axisXRatio - currentRatio.x) * m_horizontalBounds.Length();
            }

            if (m_verticalBounds.Length() > 0) {
                currentRatio.y = (m_movementTotal.y - m_verticalBounds.Lower) / m_verticalBounds.Length();

                offsetY = (axisYRatio - currentRatio.y) * m_verticalBounds.Length();
            }

            Vector3 move = m_horizontalVector * offsetX;
            move += m_verticalVector * offsetY;
            position += move;

            return position;
        }

        public void ResetToAxisRatio(float axisXRatio, float axisYRatio) {
            // The position is computed before the totals change because GetPositionOnAxis measures
            // from the current total.
            m_cameraTransform.position = GetPositionOnAxis(axisXRatio, axisYRatio);

            // A ratio of 0 maps to the lower bound and 1 to the upper.
            m_movementTotal.x = m_horizontalBounds.Lower + axisXRatio * m_horizontalBounds.Length();
            m_movementTotal.y = m_verticalBounds.Lower + axisYRatio * m_verticalBounds.Length();
        }

        public void ResetVelocity() {
            m_velocity.x = 0.0f;
            m_velocity.y = 0.0f;
        }

        /// <summary>
        /// Moves the camera opposite to the given distance, clamped so the running total stays
        /// inside the bounds. With a total x of 0.8, an upper bound of 1 and a distance x of -0.5,
        /// the wanted 0.5 is cut to 0.2.
        /// </summary>
        public void ApplyDrag(Vector2 distance) {
            Vector2 position = -distance;

            position.x = Mathf.Clamp(m_movementTotal.x + position.x, m_horizontalBounds.Lower, m_horizontalBounds.Upper) - m_movementTotal.x;
            position.y = Mathf.Clamp(m_movementTotal.y + position.y, m_verticalBounds.Lower, m_verticalBounds.Upper) - m_movementTotal.y;

            m_movementTotal.x += position.x;
            m_movementTotal.y += position.y;

            Vector3 move = m_horizontalVector * position.x;
            move += m_verticalVector * position.y;

            m_cameraTransform.position = m_cameraTransform.position + move;
        }

        /// <summary>
        /// Snaps to bottom: pans along the vertical axis to its lower bound.
        /// </summary>
        public void SnapToBottom() {
            // Reset position
            Vector3 currentPosition = m_cameraTransform.position;
            currentPosition += m_verticalVector * (m_verticalBounds.Lower - m_movementTotal.y);
            m_movementTotal.y = m_verticalBounds.Lower;
            m_cameraTransform.position = currentPosition;
        }

        /// <summary>
        /// Casts a ray from the main camera, not m_camera, through the screen point and takes the
        /// first returned hit that belongs to this object's own collider within
        /// m_maxRaycastDistance, ignoring other colliders. On a miss the out point is zero.
        /// </summary>
        bool ScreenToCollider(Vector2 screenPosition, out Vector3 colliderHitPosition) {
            colliderHitPosition = Vector3.zero;

            bool raycastSuccess = false;
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(screenPosition);
            RaycastHit[] hitInfos = Physics.RaycastAll(ray, m_maxRaycastDistance);
            foreach (RaycastHit hitInfo in hitInfos) {
                if (hitInfo.collider == m_collider) {
                    colliderHitPosition = hitInfo.point;
                    raycastSuccess = true;
                    break;
                }
            }

            return raycastSuccess;
        }

        /// <summary>
        /// Dragging runs only while exactly one pointer touches. On reaching one, its stored point
        /// is re-sampled from its current screen position and the delta history is cleared, so the
        /// drag neither jumps nor inherits old velocity. Any other count stops the drag.
        /// </summary>
        void UpdateActivePointer() {
            if (m_touchingPointers.Count == 1) {
                m_activePointer = m_touchingPointers.First().Key;
                Vector3 position;
                if (ScreenToCollider(InputService.GetPointerPosition(m_activePointer), out position)) {
                    m_dragged = true;

                    m_touchingPointers[m_activePointer] = position;
                    m_previousDeltas.Clear();
                } else {
                    Debug.LogError("Pointer position failed to raycast onto this objects collider");
                }
            } else {
                m_dragged = false;
                m_activePointer = int.MinValue;
            }
        }
    }
}
