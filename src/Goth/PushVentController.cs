/*
 * Implements a vent that pushes player controllers with a constant force in one of four
 * directions. Initialise turns the imported force strength and direction into a fixed vector.
 * While a collider with a CorgiController is inside the vent, this object is registered as a force
 * source, and the controller reads the force through GetForceToApply.
 */
using MoreMountains.CorgiEngine;

using MoreMountains.InfiniteRunnerEngine;

using CoreFramework;

using UnityEngine;



namespace Goth
{

    public sealed class PushVentController : VentController, IForceApplicator
    {
        // Private attributes.
        private const float k_defaultForceScalar = 60f;
        /// <summary>
        /// Stays at zero when the imported force is not positive or the direction is not one of the
        /// four cases, so the vent then pushes with no force.
        /// </summary>
        private Vector2 m_force;

        // Constructor / Destructor.
        public PushVentController(LocalDirector localDirector, PushVentView view, ObstacleImportData importData, ObstacleData obstacleData)
            : base(localDirector, view, importData, obstacleData)
        {
        }

        // Overriden methods.
        public override void Initialise()
        {
            // A zero or negative strength is logged as an error rather than flipped, and the vent
            // is still initialised with zero force.
            if (m_importData.m_force <= 0f)
            {
                Debug.LogErrorFormat("Invalid force for this push vent: {0}", m_importData.m_force);
            }
            else
            {
                // Scales the imported value in place; for example, a strength of 2 becomes 120,
                // and Direction.Up then yields a force of (0, 120).
                m_importData.m_force *= k_defaultForceScalar;

                switch (m_importData.m_direction)
                {
                    case Direction.Up:
                        m_force = new Vector2(0f, m_importData.m_force);
                        break;
                    case Direction.Down:
                        m_force = new Vector2(0f, -m_importData.m_force);
                        break;
                    case Direction.Right:
                        m_force = new Vector2(m_importData.m_force, 0f);
                        break;
                    case Direction.Left:
                        m_force = new Vector2(-m_importData.m_force, 0f);
                        break;
                }
            }

            base.Initialise();
        }

        public override void HandleCollisionEnter2D(Collider2D targetCollider)
        {
            CorgiController corgiController = targetCollider.GetComponent<CorgiController>();

            if (corgiController != null)
            {
                // Registration happens on enter and removal on exit, so the force applies only
                // while the collider is inside the vent.
                corgiController.RegisterForceApplicator(this);
            }
        }

        public override void HandleCollisionExit2D(Collider2D targetCollider)
        {
            CorgiController corgiController = targetCollider.GetComponent<CorgiController>();

            if (corgiController != null)
            {
                corgiController.UnregisterForceApplicator(this);
            }
        }

        public Vector2 GetForceToApply()
        {
            return m_force;
        }

        protected override void PlaySfx()
        {
            Vector3 position = m_view.transform.position;
            position.z = 0f;

            // The returned handle is stored in the inherited looping-audio field, so the base vent
            // logic can manage it later.
            m_loopingAudio = m_audioService.Play3DSound("PushVentOn", position);
        }
    }
}
