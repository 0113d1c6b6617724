/*
 * Shows a highlight over one slot of the room being renovated: the left, middle or right decor, or
 * the paint. Awake and Reset hide all four highlight objects, and Highlight moves this object onto
 * the focused room and switches on the highlight for the given target.
 */
using UnityEngine;

namespace Goth
{
    //-------------------------------------------------------------------------
    public sealed class RoomItemSelectionView : MonoBehaviour
    {
        //---------------------------------------------------------------------
        [SerializeField] GameObject m_objectHighlightLeft = null;
        [SerializeField] GameObject m_objectHighlightMiddle = null;
        [SerializeField] GameObject m_objectHighlightRight = null;
        [SerializeField] GameObject m_objectHighlightPaint = null;

        //-------------------------------------------------------------------------
        private void Awake()
        {
            this.Reset();
        }

        //-------------------------------------------------------------------------
        public void Reset()
        {
            m_objectHighlightLeft.SetActive(false);
            m_objectHighlightMiddle.SetActive(false);
            m_objectHighlightRight.SetActive(false);
            m_objectHighlightPaint.SetActive(false);
        }

        //---------------------------------------------------------------------
        public void Highlight(HotelRoomView focusedRoom, HotelSceneController.RenovationTarget renovationTarget)
        {
            transform.localPosition = focusedRoom.transform.position;

            // Only the matching highlight is switched on and none is switched off, so a previous
            // highlight stays lit until Reset runs.
            switch (renovationTarget)
            {
                case HotelSceneController.RenovationTarget.DecorLeft:
                {
                    m_objectHighlightLeft.SetActive(true);
                    break;
                }
                case HotelSceneController.RenovationTarget.DecorMiddle:
                {
                    m_objectHighlightMiddle.SetActive(true);
                    break;
                }
                case HotelSceneController.RenovationTarget.DecorRight:
                {
                    m_objectHighlightRight.SetActive(true);
                    break;
                }
                case HotelSceneController.RenovationTarget.Paint:
                {
                    m_objectHighlightPaint.SetActive(true);
                    break;
                }
                // Any other target logs an error and leaves every highlight as it was.
                default:
                {
                    // -- Error
                    Debug.LogErrorFormat("Unexpected renovation target: {0}", renovationTarget);
                    break;
                }     
            } 
        }
    }

}  // namespace Goth
