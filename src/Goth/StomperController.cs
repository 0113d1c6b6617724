/*
 * Runs a stomper that drops to a target, holds, rises back and then either repeats or waits for
 * another trigger. A four-state machine (Idle, InitialDelay, Stomping, Returning) is advanced each
 * frame by EntityUpdate. The view's OnStompingComplete event marks the end of both the down and up
 * movements; m_moving and m_stompingDown tell the update methods which movement finished.
 * Continuous stompers start as soon as they enter Idle and loop after each return, while triggered
 * ones wait for OnTriggerDrop and return to Idle after each cycle. Landing scales a camera shake
 * by the player's horizontal distance.
 */
using MoreMountains.CorgiEngine;

using MoreMountains.InfiniteRunnerEngine;

using UnityEngine;

using CoreFramework;

using System.Collections.Generic;

using System;



namespace Goth
{

    public sealed class StomperController : ObstacleController
    {
        // Private attributes.
        private readonly Vector3 k_tileColliderOffset = new Vector3(0f, -0.15625f, 0f);
        /// <summary>
        /// Within this horizontal distance from the player the shake is at full strength; beyond it
        /// the shake fades linearly over the falloff distance.
        /// </summary>
        private const float k_shakeMinimumDistance = 7f;
        private const float k_shakeFalloffDistance = 10f;

        /// <summary>
        /// Full-strength shake magnitudes; landings scale these into m_shakeData rather than
        /// sending them directly.
        /// </summary>
        private readonly Dictionary<object, object> k_defaultShakeData = new Dictionary<object, object>()
        {
            { "ShakeDuration", 0.25f },
            { "ShakeMoveMagnitude", 0.2f },
            { "ShakeRotateMagnitude", 0.75f }
        };

        private FSM<StomperFSMDescriptor> m_fsm;
        private StomperView m_view;
        private NotificationService m_notificationService;

        private ObstacleImportData m_importData;
        private ObstacleData m_obstacleData;

        /// <summary>
        /// Set to true when either movement starts and to false in OnStompingComplete; the update
        /// methods wait on this flag before moving on.
        /// </summary>
        private bool m_moving = false;
        private bool m_stompingDown = false;
        /// <summary>
        /// Time the last movement finished; both the reset delay and the continuous repeat delay
        /// count from here.
        /// </summary>
        private float m_timeMovingCompleted = 0f;

        private float m_timeEnteredInitialDelay = 0f;

        /// <summary>
        /// Reused buffer that is rewritten with scaled magnitudes before each shake request; the
        /// duration always stays at its initial value.
        /// </summary>
        private Dictionary<string, object> m_shakeData = new Dictionary<string, object>()
        {
            { "ShakeDuration", 0.25f },
            { "ShakeMoveMagnitude", 0f },
            { "ShakeRotateMagnitude", 0f }
        };

        // Properties.
        public Vector3 m_destination { get; private set; }

        // Constructor / Destructor.
        public StomperController(LocalDirector localDirector, StomperView view, ObstacleImportData importData, ObstacleData obstacleData)
            : base(localDirector, view, importData, obstacleData)
        {
            m_importData = importData;
            m_obstacleData = obstacleData;

            m_view = view;
            m_destination = m_importData.m_destination + k_tileColliderOffset;

            m_notificationService = GlobalDirector.Service<NotificationService>();

            // Setup FSM.
            m_fsm = new FSM<StomperFSMDescriptor>();
            m_fsm.AddStateBinding(StomperFSMDescriptor.State.Idle, StartIdleState, null, null);
            m_fsm.AddStateBinding(StomperFSMDescriptor.State.InitialDelay, StartInitialDelayState, UpdateInitialDelayState, null);
            m_fsm.AddStateBinding(StomperFSMDescriptor.State.Stomping, StartStompingState, UpdateStompingState, null);
            m_fsm.AddStateBinding(StomperFSMDescriptor.State.Returning, StartReturningState, UpdateReturningState, null);
        }

        // Overriden methods.
        public override void Initialise()
        {
            base.Initialise();

            // Entering Idle runs StartIdleState, so a continuous stomper moves into InitialDelay
            // right away.
            m_fsm.Start(StomperFSMDescriptor.State.Idle);
        }

        // Public methods.
        public void OnTriggerDrop()
        {
            // Only Idle accepts the trigger; it leads to InitialDelay, not directly to a stomp.
            if (m_fsm.IsInState(StomperFSMDescriptor.State.Idle))
            {
                m_fsm.ExecuteAction(StomperFSMDescriptor.Action.Stomp);
            }
        }

        public void Reset()
        {
            // Ignore if in Idle state (i.e. player is not within trigger range)
            if (!m_fsm.IsInState(StomperFSMDescriptor.State.Idle))
            {
                // Restores the view and moves from any non-Idle state to Idle; a continuous
                // stomper then starts again through StartIdleState.
                m_view.Reset();
                m_fsm.ExecuteAction(StomperFSMDescriptor.Action.Reset);
            }
        }

        public override void EntityUpdate()
        {
            base.EntityUpdate();

            // Drives the update callbacks; without this call the delay, reset-delay and return
            // checks would never run.
            m_fsm.UpdateFSM();
        }

        // State interface methods.
        private void StartIdleState()
        {
            if (m_importData.m_behaviour == ObstacleBehaviour.Continuous)
            {
                m_fsm.ExecuteAction(StomperFSMDescriptor.Action.Stomp);
            }
        }

        private void StartInitialDelayState()
        {
            // A zero delay sends Stomp from within the state's own start, so the stomper goes
            // straight on to Stomping.
            if (m_importData.m_initialDelay == 0f)
            {
                m_fsm.ExecuteAction(StomperFSMDescriptor.Action.Stomp);
            }
            else
            {
                m_timeEnteredInitialDelay = Time.time;
            }
        }

        private void UpdateInitialDelayState()
        {
            // The strict comparison means the delay must be fully exceeded; Stomp then moves the
            // machine to Stomping.
            if ((Time.time - m_timeEnteredInitialDelay) > m_importData.m_initialDelay)
            {
                m_fsm.ExecuteAction(StomperFSMDescriptor.Action.Stomp);
            }
        }

        private void StartStompingState()
        {
            m_view.OnStompingComplete += OnStompingComplete;

            m_moving = true;
            m_stompingDown = true;

            // The stomper is made solid on the way down and non-solid on the way up.
            m_view.SetSolidity(true);
            m_view.StartMoving(m_destination, m_importData.m_duration);
        }

        private void UpdateStompingState()
        {
            // After landing, the stomper holds at the bottom for the reset delay and then starts
            // Return.
            if (!m_moving && (Time.time - m_timeMovingCompleted) > m_obstacleData.m_resetDelay)
            {
                m_fsm.ExecuteAction(StomperFSMDescriptor.Action.Return);
            }
        }

        private void OnStompingComplete()
        {
            m_view.OnStompingComplete -= OnStompingComplete;

            m_moving = false;
            m_timeMovingCompleted = Time.time;

            // Shake the camera if necessary.
            if (m_stompingDown)
            {
                float distance = Mathf.Abs(m_view.transform.position.x - LevelManager.Instance.Player.transform.position.x);
                // The factor is 1 up to 7 units and falls to 0 at 17; for example, at 12 units the
                // factor is 1 - 5/10 = 0.5, giving a move magnitude of 0.1 and a rotate magnitude
                // of 0.375.
                float factor = 1f - Mathf.Clamp01((distance - k_shakeMinimumDistance) / k_shakeFalloffDistance);

                // Landings 17 or more units away send no shake request.
                if (factor > 0f)
                {
                    m_shakeData["ShakeMoveMagnitude"] = (float)k_defaultShakeData["ShakeMoveMagnitude"] * factor;
                    m_shakeData["ShakeRotateMagnitude"] = (float)k_defaultShakeData["ShakeRotateMagnitude"] * factor;

                    m_notificationService.PostNotification(NotificationIdentifiers.CameraShakeRequest,
                                                          null,
                                                          m_shakeData);
                }

                m_view.ImpactParticle.Play();

                Vector3 soundPosition = m_view.transform.position;
                soundPosition.z = 0f;

                m_audioService.Play3DSound("CrusherLanding", soundPosition);
            }
        }

        private void StartReturningState()
        {
            // Subscribes again because OnStompingComplete unsubscribed itself after the downward
            // movement.
            m_view.OnStompingComplete += OnStompingComplete;

            m_moving = true;
            m_stompingDown = false;

            m_view.SetSolidity(false);
            // The return point is the position of the import data's transform, not the stomper's
            // current position.
            m_view.StartMoving(m_importData.transform.position, m_importData.m_duration);
        }

        private void UpdateReturningState()
        {
            if (!m_moving)
            {
                switch (m_importData.m_behaviour)
                {
                    // Continuous stompers wait the repeat delay after reaching the top and then go
                    // directly to Stomping, skipping InitialDelay.
                    case ObstacleBehaviour.Continuous:
                        if (Time.time - m_timeMovingCompleted > m_importData.m_delay)
                        {
                            m_fsm.ExecuteAction(StomperFSMDescriptor.Action.Stomp);
                        }
                        break;
                    case ObstacleBehaviour.Triggered:
                        // Triggered stompers go back to Idle and wait for the next OnTriggerDrop.
                        m_fsm.ExecuteAction(StomperFSMDescriptor.Action.Reset);
                        break;
                    default:
                        Debug.LogErrorFormat("Invalid ObstacleBehaviour: {0}", m_importData.m_behaviour);
                        break;
                }
            }
        }

        // State descriptor.
        private sealed class StomperFSMDescriptor : FSMDescriptor
        {
            public enum State
            {
                Idle,
                InitialDelay,
                Stomping,
                Returning
            }

            public enum Action
            {
                Stomp,
                Return,
                Reset
            }

            public StomperFSMDescriptor()
            {
                // Stomp is used for three different moves: from Idle it enters the delay, from
                // InitialDelay it starts the drop, and from Returning it repeats the drop.
                AddTransitionInfo(Action.Stomp, State.Idle, State.InitialDelay);
                AddTransitionInfo(Action.Stomp, State.InitialDelay, State.Stomping);
                AddTransitionInfo(Action.Stomp, State.Returning, State.Stomping);
                AddTransitionInfo(Action.Return, State.Stomping, State.Returning);

                // Reset is valid from every state except Idle, which matches the guard in Reset.
                AddTransitionInfo(Action.Reset, State.InitialDelay, State.Idle);
                AddTransitionInfo(Action.Reset, State.Stomping, State.Idle);
                AddTransitionInfo(Action.Reset, State.Returning, State.Idle);
            }
        }
    }
}
