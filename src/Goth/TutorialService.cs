using System;
using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace Goth
{
	/// <summary>
	/// Starts the hotel tutorials in their data order: the first one not yet encountered, once its
	/// level is completed and no renovation is still running. One that begins by collecting a
	/// renovation starts only while the first room, where it plays, has one to collect; any other
	/// only while none waits, since the waiting renovation's finish button would hide its steps.
	/// Its commands run on the tutorial's CommandProcessingService; the hotel scene enters it
	/// through ActiveHotelTutorial.
	/// </summary>
	public class TutorialService : Service
	{
		private const string k_keyHotelTutorialEncounter = "HotelTutorialEncounter";

		private TutorialData m_activeTutorial = null;
		private Dictionary<int, bool> m_readyToContinue = new Dictionary<int, bool>();

		public event Action<int> OnReadyToContinueTutorial;

		/// <summary>
		/// The running hotel tutorial's index, or 0 when none is running.
		/// </summary>
		public int ActiveHotelTutorial
		{
			get { return m_activeTutorial != null ? m_activeTutorial.m_hotelTutorial : 0; }
		}

		public void CheckHotelTutorialProgress()
		{
			if (m_activeTutorial != null)
			{
				return;
			}

			HotelDataService hotelDataService = GlobalDirector.Service<HotelDataService>();
			if (hotelDataService.RenovationInProgress() && hotelDataService.GetRenovationTimeRemaining() > 0f)
			{
				return;
			}

			FirstEncounterService encounterService = GlobalDirector.Service<FirstEncounterService>();
			TutorialDataLoader loader = GlobalDirector.Service<MetadataService>().GetLoader<TutorialData>() as TutorialDataLoader;
			foreach (TutorialData tutorial in loader.GetAllItems())
			{
				if (encounterService.IsEncountered(tutorial.m_id))
				{
					continue;
				}

				HotelRenovationData renovation = hotelDataService.HotelData.m_renovationData;
				if (BeginsByCollecting(tutorial) ? renovation == null || renovation.m_room != 1 : renovation != null)
				{
					return;
				}

				if (tutorial.m_requiredLevel <= 0 || GlobalDirector.Service<ProgressionService>().IsLevelCompleted(tutorial.m_requiredLevel))
				{
					m_activeTutorial = tutorial;
					m_readyToContinue[tutorial.m_hotelTutorial] = false;
					encounterService.SetEncountered(k_keyHotelTutorialEncounter, false);

					CommandProcessingService<TutorialCommandProcessor> commandService = GlobalDirector.Service<CommandProcessingService<TutorialCommandProcessor>>();
					commandService.QueueCommands(tutorial.m_commands);
					commandService.SetEnabled(true);
				}
				return;
			}
		}

		/// <summary>
		/// Whether the first notification the tutorial waits for is the renovation collected.
		/// </summary>
		private static bool BeginsByCollecting(TutorialData tutorial)
		{
			Command wait = tutorial.m_commands.Find(command => command.m_type == TutorialCommandProcessor.k_commandWaitForNotification);
			return wait != null && wait.m_value.AsInt() == (int) NotificationType.k_tutorialPurchaseItemClicked;
		}

		/// <summary>
		/// Marks the running tutorial as encountered, so it is not started again.
		/// </summary>
		public void CompleteActiveTutorial()
		{
			if (m_activeTutorial != null)
			{
				GlobalDirector.Service<FirstEncounterService>().SetEncountered(m_activeTutorial.m_id, false);
				m_activeTutorial = null;
			}
		}

		public void SetReadyToContinueTutorial(int tutorialID, bool ready)
		{
			m_readyToContinue[tutorialID] = ready;
			if (ready && OnReadyToContinueTutorial != null)
			{
				OnReadyToContinueTutorial(tutorialID);
			}
		}

		public bool IsReadyToContinueTutorial(int tutorialID)
		{
			bool ready;
			return m_readyToContinue.TryGetValue(tutorialID, out ready) && ready;
		}
	}
}
