/*
 * Builds the zone select screen. Initialise points the canvas at the camera and the UI sorting
 * layer, and has the level select factory create the zone cards. HighlightZone then uses that card
 * list to move the highlight particles onto one card. The quit button only raises OnQuitClicked
 * for its subscribers.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace Goth
{
    public sealed class ZoneSelectUIView : MonoBehaviour
    {
        [SerializeField] private Canvas m_canvas = null;
        [SerializeField] private Transform m_containerZones = null;

        [SerializeField] private GameObject m_objectHighlightParticles = null;

        public event Action OnQuitClicked;

        private List<ZoneCardUIView> m_zoneCardUIViews;

        private void Awake()
        {
            // Hidden until a zone is highlighted.
            m_objectHighlightParticles.SetActive(false);
        }

        public void Initialise(LocalDirector localDirector, LevelSelectController levelSelectController, Camera camera)
        {
            // Setup Canvas.
            m_canvas.worldCamera = camera;
            m_canvas.sortingLayerName = SortingLayerName.UI.ToString();
        
            ProgressionService progressionService = GlobalDirector.Service<ProgressionService>();

            // Create zone buttons.
            LevelSelectFactory levelSelectFactory = localDirector.GetFactory<LevelSelectFactory>();
            m_zoneCardUIViews = levelSelectFactory.CreateZoneButtons(levelSelectController, progressionService, m_containerZones);
        }

        public void TriggerQuitClicked()
        { 
            // With no subscribers the event is null, so this check turns the click into a no-op.
            if (OnQuitClicked != null)
            {
                OnQuitClicked();
            }
        }

        public void HighlightZone(int zoneIndex)
        {
            // Accepts indices from 1 to Count minus 1, so index 0 is rejected; with 5 cards, 1 to
            // 4 are valid. Must run after Initialise, which fills the list.
            if (zoneIndex >= m_zoneCardUIViews.Count || zoneIndex < 1)
            {
                Debug.LogErrorFormat("Invalid zone index to highlight: {0}", zoneIndex);
                return;
            }

            m_objectHighlightParticles.SetActive(true);

            // Passing false keeps the particles' local position, rotation and scale, so they sit
            // at the same offset on whichever card they move to.
            m_objectHighlightParticles.transform.SetParent(m_zoneCardUIViews[zoneIndex].transform, false);
        }
    }
}
