using System.Collections;
using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The hotel scene's start: preloads the hotel data and prefabs, builds the hotel with the
	/// scene's camera, UI and FX controllers, and starts the scene controller, in the running hotel
	/// tutorial if there is one.
	/// </summary>
	public sealed class HotelLocalDirector : LocalDirector
	{
		[SerializeField]
		private HotelCameraController m_cameraController = null;
		[SerializeField]
		private HotelUIController m_uiController = null;
		[SerializeField]
		private HotelFXController m_fxController = null;

		private HotelSceneController m_sceneController;

		protected override void AddServicesAndFactories()
		{
			m_factoryProvider.RegisterFactory<HotelFactory>();
		}

		private IEnumerator Start()
		{
			HotelFactory hotelFactory = GetFactory<HotelFactory>();
			yield return hotelFactory.PreloadData(GlobalDirector.Service<HotelDataService>());

			m_sceneController = hotelFactory.CreateHotel(this, m_uiController, m_fxController, m_cameraController);

			int tutorialIndex = GlobalDirector.Service<TutorialService>().ActiveHotelTutorial;
			if (tutorialIndex > 0)
			{
				m_sceneController.InitialiseWithTutorial(tutorialIndex);
			}
			else
			{
				m_sceneController.Initialise();
			}
		}

		/// <summary>
		/// Back from the idle hotel returns to the level select, unless the scene has blocked
		/// leaving (a room focus, a dialog or the new floor ceremony); while a dialog is open the
		/// press is the dialog's alone.
		/// </summary>
		public void OnBackButton()
		{
			if (m_sceneController.AllowExit && !GlobalDirector.Service<DialogService>().AreDialogsOpen())
			{
				GlobalDirector.Service<SceneService>().SwitchToScene("LevelSelect");
			}
		}
	}
}
