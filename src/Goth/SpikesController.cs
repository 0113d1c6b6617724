/*
 * Runs a spikes obstacle that plays decorative sparkles at random intervals and records the death
 * cause when something touches it. Each update counts a timer down; when it drops below zero, a
 * sparkle plays and a new interval is drawn from the view's time range. The damage component's
 * start-touch event logs the analytics parameter.
 */
using CoreFramework;

using MoreMountains.CorgiEngine;

using UnityEngine;



namespace Goth
{

    public sealed class SpikesController : ObstacleController
    {
        // Private attributes.
        private float m_timer;
        private RangeFloat m_timeRange;
        private SpikesView m_view;
        private DamageOnTouch m_damageOnTouch;
        private AnalyticsService m_analyticsService;

        public SpikesController(LocalDirector localDirector, SpikesView view, ObstacleImportData importData, ObstacleData obstacleData)
            : base(localDirector, view, importData, obstacleData)
        {
            m_view = view;
            m_timeRange = view.TimeRange;
            // The first interval is random too, so separate spikes do not sparkle in step; for
            // example, a range of 1 to 3 might give 2.1 seconds before the first sparkle.
            m_timer = m_timeRange.GetRandomValueInBounds();
            m_damageOnTouch = m_view.GetComponentOrAssert<DamageOnTouch>();
            m_damageOnTouch.OnStartTouch += OnStartTouch;

            m_analyticsService = GlobalDirector.Service<AnalyticsService>();
        }

        // Overriden methods.
        public override void EntityUpdate()
        {
            base.EntityUpdate();

            m_timer -= Time.deltaTime;
            // Only one sparkle plays per expiry, even if a long frame pushes the timer well below
            // zero.
            if (m_timer < 0f)
            {
                m_view.PlayRandomSparkle();
                m_timer = m_timeRange.GetRandomValueInBounds();
            }
        }

        public override void OnEntityDispose()
        {
            if (m_damageOnTouch != null)
            {
                // Unsubscribes before the base call destroys the view that owns this component.
                m_damageOnTouch.OnStartTouch -= OnStartTouch;
                m_damageOnTouch = null;
            }

            base.OnEntityDispose();
        }

        private void OnStartTouch()
        {
            // Records only the death cause; damage itself is left to the DamageOnTouch component.
            m_analyticsService.LogParameter("deathType", "spikeObstacle");
        }
    }
}
