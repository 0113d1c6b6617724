using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Debug buttons of the hotel: reset the hotel to its default data (the scene is loaded again
	/// to rebuild it) and fast-forward the running renovation to its end.
	/// </summary>
	public sealed class HotelDebugMenu : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_objectMenu = null;

		private HotelDataService m_hotelDataService;

		public void Initialise(LocalDirector localDirector, HotelUIController uiController)
		{
			m_hotelDataService = GlobalDirector.Service<HotelDataService>();
			m_objectMenu.SetActive(false);
		}

		public void TriggerToggleMenu()
		{
			m_objectMenu.SetActive(!m_objectMenu.activeSelf);
		}

		public void DebugResetHotel()
		{
			m_hotelDataService.DebugResetHotel();
			(GlobalDirector.Service<SceneService>() as GothSceneService).SwitchToScene("Hotel", null);
		}

		/// <summary>
		/// Moves the renovation's start back by its duration, so its timer reads zero.
		/// </summary>
		public void DebugFastForwardRenovation()
		{
			m_hotelDataService.DebugFastForwardRenovation();
		}
	}
}
