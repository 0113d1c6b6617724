/*
 * Keeps one SubObjectivePanelView per objective from ObjectivesService and refreshes all of them
 * together. PauseScreenView calls Initialise from its own Initialise and calls RefreshView each
 * time pause is pressed.
 */
namespace Goth
{
    using System.Collections.Generic;
    using CoreFramework;
    using UnityEngine;

	public sealed class SubObjectivesUIController : MonoBehaviour
	{
		[SerializeField] 
		private GameObject                                      m_subObjectivePrefab;

        private ObjectivesService                               m_objectiveService;
		/// <summary>
		/// Keyed by objective, so each objective gets at most one panel.
		/// </summary>
		private Dictionary<ISubObjective, SubObjectivePanelView>  m_panels = new Dictionary<ISubObjective, SubObjectivePanelView>();
		
        /// <summary>
        /// Can run more than once. The service is fetched only on the first call, and panels are
        /// created only for objectives not seen before; panels for objectives no longer listed
        /// stay.
        /// </summary>
        public void Initialise(LocalDirector localDirector)
		{
            if (m_objectiveService == null)
            {
                m_objectiveService = localDirector.GetService<ObjectivesService>();
            }

            List<ISubObjective> objectiveList = m_objectiveService.GetObjectives();

            // Instantiates new icons based on the number of KVP in the subobjective dictionary.
            foreach (ISubObjective subObjective in objectiveList)
			{
				if (!m_panels.ContainsKey(subObjective))
				{
					GameObject obj = Instantiate(m_subObjectivePrefab, transform);
                    SubObjectivePanelView panel = obj.GetComponentOrAssert<SubObjectivePanelView>();
					panel.Initialise(subObjective);
					
                    m_panels.Add(subObjective, panel);
				}
			}

			RefreshView();
		}

		public void RefreshView()
		{
			foreach (var kvp in m_panels)
			{
				kvp.Value.Refresh();
			}
		}
	}
}
