/*
 * Shows one sub-objective: its target text, an icon chosen by the objective's type, and objects
 * that mark it complete or incomplete. SubObjectivesUIController creates one panel per objective,
 * calls Initialise once, and calls Refresh whenever the objectives view is updated.
 */
namespace Goth
{
    using System.Collections.Generic;
    using CoreFramework;
    using TMPro;
    using UnityEngine;

    public sealed class SubObjectivePanelView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_targetText;
        [SerializeField] private Transform m_objectiveIconContainer;

        [Space]
        [Header("SubObjective Icon Prefabs")]
        [SerializeField] private GameObject m_prefabIconCollectHeads;
        [SerializeField] private GameObject m_prefabIconEndLevel;
        [SerializeField] private GameObject m_prefabIconScore;
        [SerializeField] private GameObject m_prefabIconTime;
        
        private ISubObjective m_subObjective;
        [SerializeField] private List<GameObject> m_objectiveCompleteObjects = new List<GameObject>();
        [SerializeField] private List<GameObject> m_objectiveIncompleteObjects = new List<GameObject>();

        private void Awake()
        {
            // If the language service has a Cyrillic font, the target text switches to it.
            var fontService = GlobalDirector.Service<LanguageService>();
            var cyrillicFontAsset = fontService.GetCyrillicFont();
            if (cyrillicFontAsset == null)
            {
                return;
            }

            m_targetText.font = cyrillicFontAsset;
        }

        /// <summary>
        /// The type checks run in order and add at most one icon under the container; an objective
        /// of any other type gets no icon. Must run before Refresh, which reads the stored
        /// objective.
        /// </summary>
        public void Initialise(ISubObjective subObjective)
        {
            m_subObjective = subObjective;

            if (m_subObjective is SubObjectiveCollect)
            {
                Instantiate(m_prefabIconCollectHeads, m_objectiveIconContainer);
            }
            else if (m_subObjective is SubObjectiveEndLevel)
            {
                Instantiate(m_prefabIconEndLevel, m_objectiveIconContainer);
            }
            else if (m_subObjective is SubObjectiveScore)
            {
                Instantiate(m_prefabIconScore, m_objectiveIconContainer);
            }
            else if (m_subObjective is SubObjectiveTime)
            {
                Instantiate(m_prefabIconTime, m_objectiveIconContainer);
            }

            Refresh();
        }

        /// <summary>
        /// When IsCompleted is true, the complete objects are shown and the incomplete ones hidden,
        /// and the reverse when it is false.
        /// </summary>
        public void Refresh()
        {
            m_targetText.text = m_subObjective.GetTargetString();

            foreach (GameObject obj in m_objectiveCompleteObjects)
            {
                obj.SetActive(m_subObjective.IsCompleted());
            }

            foreach (GameObject obj in m_objectiveIncompleteObjects)
            {
                obj.SetActive(!m_subObjective.IsCompleted());
            }
        }
    }
}
