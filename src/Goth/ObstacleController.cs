/*
 * Base class for level obstacles, which keep a view and the game's audio service. When an entity
 * is disposed, its view's GameObject is destroyed. Subclasses override the empty hooks for setup,
 * 2D collisions and visibility changes.
 */
using CoreFramework;

using MoreMountains.CorgiEngine;

using UnityEngine;



namespace Goth
{
    public abstract class ObstacleController : Entity
    {
        public ObstacleView m_view { get; private set; }
        protected GothAudioService m_audioService { get; private set; }

        // Constructor.
        protected ObstacleController(LocalDirector localDirector, ObstacleView view,
            ObstacleImportData importData, ObstacleData obstacleData)
           : base(localDirector)
        {
            m_view = view;
            // The cast with as leaves this null if the registered audio service is not a
            // GothAudioService.
            m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;
        }

        // Public methods.
        public override void OnEntityDispose()
        {
            if (m_view != null)
            {
                // The reference is cleared after Destroy, so a second dispose call skips this
                // block.
                Object.Destroy(m_view.gameObject);
                m_view = null;
            }
        }

        /// <summary>
        /// Setup hook that is called after construction; subclasses start their state machines
        /// here.
        /// </summary>
        public virtual void Initialise()
        {
            //NOTE: For some reason Finite State Machines don't work well in the constructor.
        }

        public virtual void HandleCollisionEnter2D(Collider2D targetCollider)
        {
        }

        public virtual void HandleCollisionStay2D(Collider2D targetCollider)
        {
        }

        public virtual void HandleCollisionExit2D(Collider2D targetCollider)
        {
        }

        public virtual void OnBecameVisible()
        {
            // Do nothing by default
        }

        public virtual void OnBecameInvisible()
        {
            // Do nothing by default
        }
    }
}
