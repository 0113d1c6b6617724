/*
 * Runs a crusher obstacle that falls once to a target point and then stays down until it is reset.
 * A three-state machine (Idle, Moving, FinishedMoving) drives it: OnTriggerDrop starts the fall,
 * the view's OnMovingCompleted event ends it, and Reset returns the machine to Idle from either
 * later state. The Moving state starts a looping 3D sound, and the Moving and FinishedMoving
 * states and disposal stop it. Landing posts a fixed camera-shake request and plays a landing
 * sound. Initialise must run before any trigger, because the machine is only started there.
 */
using MoreMountains.CorgiEngine;

using MoreMountains.InfiniteRunnerEngine;

using UnityEngine;

using CoreFramework;

using System.Collections.Generic;



namespace Goth
{

    public sealed class CrusherController : ObstacleController
    {
        /// <summary>
        /// Fixed shake parameters sent with every landing; unlike the stomper, the crusher does not
        /// scale them by player distance.
        /// </summary>
        private readonly Dictionary<string, object> k_shakeData = new Dictionary<string, object>()
        {
            { "ShakeDuration", 0.2f },
            { "ShakeMoveMagnitude", 0.2f },
            { "ShakeRotateMagnitude", 0.7f }
        };

        private FSM<CrusherFSMDescriptor> m_fsm;
        private NotificationService m_notificationService;

        private CrusherView m_view;
        private ObstacleImportData m_importData;

        /// <summary>
        /// Target position for the fall, taken from the import data and shifted to the centre of
        /// the obstacle's tile footprint.
        /// </summary>
        private Vector3 m_destination = Vector3.zero;

        /// <summary>
        /// Handle to the looping movement sound; null whenever no loop is playing, which lets every
        /// stop site check it and prevents a second loop from starting.
        /// </summary>
        private AudioAdapter m_audioMoving;

        // Constructor / Destructor.
        public CrusherController(LocalDirector localDirector, CrusherView view, ObstacleImportData importData, ObstacleData obstacleData)
            : base(localDirector, view, importData, obstacleData)
        {
            m_importData = importData;
            m_view = view;

            m_destination = m_importData.m_destination;
            // Shifts by half of (size - 1) on each axis; for example, width 3 and height 2 move
            // the target +1 on x and +0.5 on y, and a 1x1 obstacle is not shifted.
            m_destination.x += (importData.m_width - 1) * 0.5f;
            m_destination.y += (importData.m_height - 1) * 0.5f;

            m_notificationService = GlobalDirector.Service<NotificationService>();

            // Setup FSM.
            m_fsm = new FSM<CrusherFSMDescriptor>();
            // Idle has no callbacks, so the crusher simply waits here for OnTriggerDrop.
            m_fsm.AddStateBinding(CrusherFSMDescriptor.State.Idle, null, null, null);
            m_fsm.AddStateBinding(CrusherFSMDescriptor.State.Moving, StartMovingState, UpdateMovingState, null);
            // FinishedMoving has no outgoing transition other than Reset, so after one landing the
            // crusher stays down until it is reset.
            m_fsm.AddStateBinding(CrusherFSMDescriptor.State.FinishedMoving, StartFinishedMovingState, null, null);
        }

        // Overriden methods.
        public override void Initialise()
        {
            base.Initialise();

            // Start listening.
            m_fsm.Start(CrusherFSMDescriptor.State.Idle);
        }

        public override void OnEntityDispose()
        {
            // The base call destroys the view's GameObject; the moving loop is then stopped so it
            // cannot keep playing after the crusher is gone.
            base.OnEntityDispose();

            if (m_audioMoving != null)
            {
                m_audioMoving.Stop();
                m_audioMoving = null;
            }
        }

        // Public methods.
        public void OnTriggerDrop()
        {
            // Only Idle accepts the drop, so repeated triggers during a fall or after landing are
            // ignored.
            if (m_fsm.IsInState(CrusherFSMDescriptor.State.Idle))
            {
                m_fsm.ExecuteAction(CrusherFSMDescriptor.Action.Move);
            }
        }

        public void Reset()
        {
            // Ignore if in Idle state (i.e. player is not within trigger range)
            if (!m_fsm.IsInState(CrusherFSMDescriptor.State.Idle))
            {
                m_view.Reset();

                // A reset mid-fall drops the landing that would follow and stops the moving loop.
                m_view.OnMovingCompleted -= OnMovingCompleted;
                if (m_audioMoving != null)
                {
                    m_audioMoving.Stop();
                    m_audioMoving = null;
                }

                // Valid from both Moving and FinishedMoving, and both lead back to Idle.
                m_fsm.ExecuteAction(CrusherFSMDescriptor.Action.Reset);
            }
        }

        // State interface methods.
        private void StartMovingState()
        {
            // Subscribed per fall and removed in OnMovingCompleted or Reset, so each fall yields
            // at most one FinishMoving.
            m_view.OnMovingCompleted += OnMovingCompleted;

            m_view.StartMoving(m_destination, m_importData.m_duration);

            Vector3 soundPosition = m_view.transform.position;
            soundPosition.z = 0f;

            // Starts the loop only if none is playing, so entering Moving with a loop still active
            // does not layer a second sound.
            if (m_audioMoving == null)
            {
                m_audioMoving = m_audioService.Play3DSound("CrusherMoving", soundPosition);
            }
        }

        /// <summary>
        /// Keeps the looping sound positioned on the falling view whenever the machine is updated
        /// in the Moving state.
        /// </summary>
        private void UpdateMovingState()
        {
            if (m_audioMoving != null)
            {
                Vector3 soundPosition = m_view.transform.position;
                // Depth is flattened to zero here, as at every 3D sound call in this class, so
                // only the x and y position is used.
                soundPosition.z = 0f;

                m_audioMoving.SetPosition(soundPosition);
            }
        }

        private void StartFinishedMovingState()
        {
            if (m_audioMoving != null)
            {
                // The loop is stopped before the landing sound is played, so the two sounds do not
                // overlap.
                m_audioMoving.Stop();
                m_audioMoving = null;
            }

            m_notificationService.PostNotification(NotificationIdentifiers.CameraShakeRequest, null, k_shakeData);

            Vector3 soundPosition = m_view.transform.position;
            soundPosition.z = 0f;

            m_audioService.Play3DSound("CrusherLanding", soundPosition);
        }

        // Event handlers.
        private void OnMovingCompleted()
        {
            // Unsubscribing first means a second completion event from the same view cannot
            // request FinishMoving again.
            m_view.OnMovingCompleted -= OnMovingCompleted;

            m_fsm.ExecuteAction(CrusherFSMDescriptor.Action.FinishMoving);
        }

        // State descriptor.
        private sealed class CrusherFSMDescriptor : FSMDescriptor
        {
            public enum State
            {
                Idle,
                Moving,
                FinishedMoving
            }

            public enum Action
            {
                Move,
                FinishMoving,
                Reset
            }

            /// <summary>
            /// Move is valid only from Idle and FinishMoving only from Moving; Reset has no entry
            /// from Idle, which matches the guard in Reset.
            /// </summary>
            public CrusherFSMDescriptor()
            {
                AddTransitionInfo(Action.Move, State.Idle, State.Moving);
                AddTransitionInfo(Action.FinishMoving, State.Moving, State.FinishedMoving);

                AddTransitionInfo(Action.Reset, State.Moving, State.Idle);
                AddTransitionInfo(Action.Reset, State.FinishedMoving, State.Idle);
            }
        }
    }
}
