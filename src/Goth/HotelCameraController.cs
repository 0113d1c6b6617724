/*
 * Owns the hotel's orthographic camera: sizes it so the view spans a fixed world width, scales the
 * background to cover the screen, and gives vertical pan limits to the pan component. Each focus
 * method tweens position and ortho size together in one DOTween sequence, stopping the earlier
 * sequence first. m_moving stays true from the call until the sequence's final callback, and
 * IsMoving and the intro coroutines poll it. The intro coroutines reset the pan, wait for the
 * scene to go idle, run a focus, then invoke the callback and signal the next step.
 */
using System;
using System.Collections;
using CoreFramework;
using DG.Tweening;
using UnityEngine;

namespace Goth
{
    [RequireComponent( typeof(Camera) )]
    public sealed class HotelCameraController : MonoBehaviour
    {
        public Camera m_camera { get; private set; }

        [SerializeField]
        private CameraPanComponent m_cameraPan;

        [SerializeField]
        private SpriteRenderer m_backgroundSprite;

        private const float k_desiredFrustrumWidth = 32;
        public const float k_cameraFocusDuration = 0.8f;

        /// <summary>
        /// This is the base vertical world range the camera may show with no floors; SetBounds
        /// extends its top by the floor count.
        /// </summary>
        private readonly RangeFloat k_cameraBasePhysicalYView = new RangeFloat( -9, 11 );

        private float m_defaultOrthoSize;
        private float m_focusedLobbyOrthoSize;
        private float m_focusedRoomOrthoSize;
        private float m_focusedFloorOrthoSize;

        private readonly Vector2 k_lobbyPhysicalSize = new Vector2( 17, 9 );
        private readonly Vector2 k_roomPhysicalSize = new Vector2( 8, 4.85f );
        private readonly Vector2 k_floorPhysicalSize = new Vector2( 18.5f, 5 );

        private GothSceneService m_sceneService;

        private NotificationService m_notificationService;

        private bool m_moving = false;
        private Sequence m_sequence;

        private void Awake()
        {
            m_sceneService = GlobalDirector.Service<SceneService>() as GothSceneService;
            m_notificationService = GlobalDirector.Service<NotificationService>();
            m_camera = gameObject.GetComponentOrAssert<Camera>();

            float aspectRatio = ScreenUtils.AspectRatio();
            // Ortho size is half the view height, so dividing the desired width by the aspect
            // ratio fixes the visible width at 32 units; at 16:9 the size is 32 / 1.78 / 2, about
            // 9.
            m_camera.orthographicSize = ( k_desiredFrustrumWidth / aspectRatio ) / 2;
            m_defaultOrthoSize = m_camera.orthographicSize;
            m_focusedLobbyOrthoSize = ScreenUtils.GetMinOrthoSize( k_lobbyPhysicalSize );
            m_focusedRoomOrthoSize = ScreenUtils.GetMinOrthoSize( k_roomPhysicalSize );
            m_focusedFloorOrthoSize = ScreenUtils.GetMinOrthoSize( k_floorPhysicalSize );

            Vector3 spriteBounds = m_backgroundSprite.bounds.size;
            Vector2 bgScale = Vector2.zero;

            bgScale.x = ( m_defaultOrthoSize * 2 * aspectRatio ) / spriteBounds.x;
            bgScale.y = ( m_defaultOrthoSize * 2 ) / spriteBounds.y;
            // Taking the larger of the two ratios scales the sprite uniformly until it covers both
            // the screen's width and height, cropping the other axis instead of leaving gaps.
            float maxScale = Mathf.Max( bgScale.x, bgScale.y );
            m_backgroundSprite.transform.localScale = new Vector3( maxScale, maxScale, 1f );
        }

        public void SetBounds( int numFloors )
        {
            var hotelBounds = new RangeFloat( k_cameraBasePhysicalYView );
            hotelBounds.Upper += HotelFactory.k_floorOffset.y * numFloors;

            // The bounds are narrowed by the current ortho size so the view's edges, not just its
            // centre, stay inside the range; at size 9 with no floors, the base -9..11 becomes
            // 0..2. Calling this mid-zoom would use the size at that moment.
            hotelBounds.Lower += m_camera.orthographicSize;
            hotelBounds.Upper -= m_camera.orthographicSize;

            m_cameraPan.SetVerticalBounds( hotelBounds );
        }

        public void FocusOnRoom( HotelRoomView targetRoomView, Action callback = null, float duration = k_cameraFocusDuration )
        {
            m_moving = true;

            Vector3 targetPosition = targetRoomView.transform.position;
            targetPosition.z = transform.position.z;
            // The running sequence is stopped before a new one is built so an earlier move and
            // zoom don't keep fighting the new targets.
            TweenUtils.Stop( m_sequence, false );
            m_sequence = DOTween.Sequence();

            var moveTween = transform.DOMove( targetPosition, duration ).SetEase( Ease.OutCubic );
            var zoomTween = DOTween.To(() => m_camera.orthographicSize,
                                       x => m_camera.orthographicSize = x,
                                       m_focusedRoomOrthoSize, duration );

            // Both tweens are inserted at time zero so the move and zoom run in parallel. The
            // appended callback runs only after both have finished, clearing m_moving and then
            // calling the caller's callback.
            m_sequence.Insert( 0, moveTween );
            m_sequence.Insert( 0, zoomTween );
            m_sequence.AppendCallback( () => { 
                m_moving = false;
                callback.SafeInvoke();
            } );
        }

        public void FocusOnHotel(bool wasFocusedOnLobby = false, Action callback = null )
        {
            m_moving = true;

            Vector3 targetPosition; 

            if( wasFocusedOnLobby )
            {
                // Coming back from the lobby, the target is the pan component's position for axis
                // values zero; otherwise the camera keeps its current height and only recentres
                // horizontally.
                targetPosition = m_cameraPan.GetPositionOnAxis(0.0f, 0.0f);
            }else{
                targetPosition = transform.position;
            }
            // x is forced to 0 in both cases so the whole-hotel view is horizontally centred.
            targetPosition.x = 0.0f;
            TweenUtils.Stop( m_sequence, false );
            m_sequence = DOTween.Sequence();

            var moveTween = transform.DOMove( targetPosition, k_cameraFocusDuration ).SetEase( Ease.OutCubic );
            var zoomTween = DOTween.To(() => m_camera.orthographicSize,
                                       x => m_camera.orthographicSize = x,
                                       m_defaultOrthoSize,
                                       k_cameraFocusDuration );
            m_sequence.Insert( 0, moveTween );
            m_sequence.Insert( 0, zoomTween );
            m_sequence.AppendCallback( () => { 
                m_moving = false;
                callback.SafeInvoke();
            } );
        }

        public void FocusOnFloor(HotelFloorView targetFloor, float duration = k_cameraFocusDuration )
        {
            m_moving = true;

            Vector3 targetPosition = targetFloor.transform.position;
            targetPosition.z = transform.position.z;
            TweenUtils.Stop( m_sequence, false );
            m_sequence = DOTween.Sequence();

            var moveTween = transform.DOMove( targetPosition, duration ).SetEase( Ease.OutCubic );
            var zoomTween = DOTween.To(() => m_camera.orthographicSize,
                                       x => m_camera.orthographicSize = x,
                                       m_focusedFloorOrthoSize, duration );

            m_sequence.Insert( 0, moveTween );
            m_sequence.Insert( 0, zoomTween );
            // Unlike the room and hotel focus, this takes no caller callback; the intro coroutine
            // polls m_moving instead.
            m_sequence.AppendCallback( () => { 
                m_moving = false;
                 } );
        }

        public void FocusOnLobby(HotelLobbyView lobbyView)
        {
            m_moving = true;

            Vector3 targetPosition = lobbyView.LobbyFocusPosition;
            targetPosition.z = transform.position.z;
            TweenUtils.Stop(m_sequence, false);
            m_sequence = DOTween.Sequence();

            var moveTween = transform.DOMove(targetPosition, k_cameraFocusDuration).SetEase(Ease.OutCubic);
            var zoomTween = DOTween.To(() => m_camera.orthographicSize,
                                        x => m_camera.orthographicSize = x,
                                        m_focusedLobbyOrthoSize,
                                        k_cameraFocusDuration);
            m_sequence.Insert(0, moveTween);
            m_sequence.Insert(0, zoomTween);
            m_sequence.AppendCallback( () => { 
                m_moving = false;
                 } );
        }

        public void SnapToBottom()
        {
            m_cameraPan.SnapToBottom();
        }

        public bool IsMoving()
        {
            return m_moving;
        }

        public void SetCameraPanActive(bool state)
        {
            m_cameraPan.SetActive(state, null);
        }

        public void TriggerIntroTutorialOne(HotelFloorView firstFloor, Action callback = null)
        {
            StartCoroutine(IntroCeremonyTutorialOne(firstFloor, callback));
        }

        public void TriggerIntroTutorialBase(int tutorialID, HotelRoomView firstRoom, Action callback = null)
        {
            StartCoroutine(IntroCeremonyTutorialBase( tutorialID, firstRoom, callback));
        }

        private IEnumerator IntroCeremonyTutorialOne(HotelFloorView firstFloor, Action callback = null )
        {
            m_cameraPan.ResetToAxisRatio( 0, 1 );
            // The focus starts only after the scene service reports Idle, followed by a
            // half-second pause.
            yield return new WaitUntil( () => ( m_sceneService.CurrentState == SceneService.State.Idle ) );
            yield return new WaitForSeconds( 0.5f );

            FocusOnFloor(firstFloor, 5f);
            // Waiting on m_moving holds back the callback and notification until the five-second
            // floor focus has ended.
            yield return new WaitUntil(() => !m_moving);
            yield return new WaitForSeconds( 0.2f );

            callback.SafeInvoke();
            m_notificationService.PostNotification(1003);
        }

        private IEnumerator IntroCeremonyTutorialBase( int tutorialID, HotelRoomView firstRoom, Action callback = null )
        {
            m_cameraPan.ResetToAxisRatio( 0, 1 );
            yield return new WaitUntil( () => ( m_sceneService.CurrentState == SceneService.State.Idle ) );
            yield return new WaitForSeconds( 0.5f );

            FocusOnRoom( firstRoom, null, 2f );

            // The notification is posted 1.2 seconds into the two-second room focus, while the
            // camera is still moving, and the callback waits for the move to end.
            yield return new WaitForSeconds( 1.2f );
            m_notificationService.PostNotification( 1004 );

            yield return new WaitUntil( () => !m_moving );
            yield return new WaitForSeconds( 0.2f );

            callback.SafeInvoke();
            // The tutorial service is told it may continue only after the camera has settled and
            // the caller's callback has run.
            GlobalDirector.Service<TutorialService>().SetReadyToContinueTutorial( tutorialID, true );
        }
    }
}
