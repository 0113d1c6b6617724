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
		private HotelDataService m_hotelDataService;

		public void Initialise(LocalDirector localDirector, HotelUIController uiController)
		{
			m_hotelDataService = GlobalDirector.Service<HotelDataService>();
		}

		public void DebugResetHotel()
		{
			m_hotelDataService.DebugResetHotel();
			GlobalDirector.Service<SceneService>().SwitchToScene("Hotel");
		}

		/// <summary>
		/// Moves the renovation's start back by its duration, so its time has run out.
		/// </summary>
		public void DebugFastForwardRenovation()
		{
			m_hotelDataService.DebugFastForwardRenovation();
		}
	}
}
