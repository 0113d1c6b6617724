using CoreFramework;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Goth
{
	public sealed class HotelFactory : Factory
	{
		// HOTEL LAYOUT PROPERTIES
		public static readonly Vector3 k_floorOffset = new Vector3(0.0f, 5.0f, 0.0f);
		private const int k_minNumberLockedFloors = 2;

		// RESOURCE PATHS
		public const string k_decorPrefabBasePath = @"Prefabs/Hotel/Decor/";

		private const string k_prefabHotelLobby = @"Prefabs/Hotel/HotelLobby";
		private const string k_prefabHotelFloor = @"Prefabs/Hotel/HotelFloor";
		private const string k_prefabHotelFloorLocked = @"Prefabs/Hotel/HotelFloorLocked";
		private const string k_prefabHotelRoom = @"Prefabs/Hotel/HotelRoom";
		private const string k_prefabHotelRoof = @"Prefabs/Hotel/HotelRoof";
		private const string k_prefabHotelBackground = "Prefabs/Hotel/HotelBackground";
		private const string k_prefabHotelMidground = "Prefabs/Hotel/HotelMidground";
		private const string k_prefabHotelBuilders = "Prefabs/Hotel/ZombieBuilders";
		private const string k_prefabHotelClouds = "Prefabs/Hotel/HotelClouds";
		private const string k_prefabHotelBats = "Prefabs/Hotel/HotelBats";

		// DATA
		private HotelDataService m_dataService;
		private bool m_preLoadedData = false;
		private HotelRenovationData m_renovationData;

		// CONTROLLER
		private HotelView m_hotelView;
		private HotelSceneController m_sceneController;

		public bool PreLoadedData { get { return m_preLoadedData; } }

		public HotelSceneController CreateHotel(LocalDirector localDirector, HotelUIController uiController, HotelFXController fxController, HotelCameraController cameraController)
		{
			if (!m_preLoadedData)
			{
				Debug.LogError("Hotel data has not been preloaded before creation");
			}

			// Save off the renovation data we need to check against array indexes that have not been initialised yet
			m_renovationData = m_dataService.HotelData.m_renovationData;

			GameObject hotelObject = new GameObject("Hotel");
			m_hotelView = hotelObject.AddComponent<HotelView>();

			// Create the lobby
			GameObject lobbyObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelLobby, hotelObject.transform);
			lobbyObject.name = "Lobby";
			HotelLobbyView lobbyView = lobbyObject.GetComponentOrAssert<HotelLobbyView>();
			lobbyView.Initialise(m_dataService.HotelData.m_floors.Count, m_hotelView);

			// Create the backgrounds
			GameObject backgroundObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelBackground, hotelObject.transform);
			backgroundObject.name = "Background";
			CameraParallax[] backgroundParaImages = backgroundObject.GetComponentsInChildren<CameraParallax>();
			foreach (CameraParallax bg in backgroundParaImages)
				bg.Enable(cameraController.m_camera);

			// Create the ZombieBuilders
			GameObject zombieBuildersObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelBuilders);
			zombieBuildersObject.name = "Builders";
			HotelBuildersView builders = zombieBuildersObject.GetComponentOrAssert<HotelBuildersView>();

			// Create the clouds
			GameObject cloudsObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelClouds);
			cloudsObject.name = "HotelClouds";
			int cloudFloors = m_dataService.HotelData.m_floors.Count;
			// Clouds sit at the height of the floor count, with floor numbering starting at 1
			// above the lobby.
			cloudsObject.transform.localPosition = k_floorOffset * cloudFloors;

			// Create the bats
			GameObject hotelBats = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelBats);
			hotelBats.name = "HotelBats";
			HotelBatsController batsController = hotelBats.GetComponentOrAssert<HotelBatsController>();
			batsController.Initialise(cameraController);

			// Create the midground
			GameObject midgroundObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelMidground, hotelObject.transform);
			midgroundObject.name = "Midground";
			backgroundParaImages = midgroundObject.GetComponentsInChildren<CameraParallax>();
			foreach (CameraParallax mg in backgroundParaImages)
				mg.Enable(cameraController.m_camera);

			// Create the floors
			List<HotelFloorView> floorViews = new List<HotelFloorView>();
			int floorIter = 0;
			// Floor numbers are 1-based in data order; the roof takes the next number after the
			// last floor.
			foreach (HotelFloorData floorData in m_dataService.HotelData.m_floors)
			{
				floorViews.Add(CreateFloor(localDirector, floorData, hotelObject.transform, ++floorIter));
			}

			// Create the roof
			GameObject roofObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelRoof, hotelObject.transform);
			roofObject.name = "Roof";
			roofObject.transform.localPosition = k_floorOffset * ++floorIter;

			// Create the controller
			m_sceneController = new HotelSceneController(localDirector, m_hotelView, uiController, cameraController, fxController);

			// Update views
			m_hotelView.Initialise(m_sceneController, floorViews, roofObject, lobbyView, builders);

			// Update the unlock floor UI now hotelview is set
			m_sceneController.m_buyFloorUI.CheckForFloorUnlock();

			// Temporarily here, leaving it as it should save the currently invisible loot box that cannot be accessed
			// due to the current implementation of FinishRenovation which requires a UI press to drop. It fixes 
			// savegames where the user already finished a renovation but had not found it UI-wise.
			if (!GlobalDirector.Service<FirstEncounterService>().IsEncountered("RenovationChanges"))
			{
				Debug.Log("BACKWARDS COMPATIBILITY #1");

				// This is to fix bugs pre-changes to renovation, as the hotel won't automatically save anything
				// unless they perform an action like interact with the UI.
				if (m_dataService.RenovationInProgress() && GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel5"))
				{
					Debug.Log("BACKWARDS COMPATIBILITY #2");

					// Finish the renovation
					m_sceneController.FinishRenovation(true, true, m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1]);
					// Update the ZombieBuilders
					builders.TriggerIdle();
					// And also update the unlock-floor prompt again.
					m_sceneController.m_buyFloorUI.CheckForFloorUnlock();
				}

				// Don't run this twice, mark it as encountered.
				GlobalDirector.Service<FirstEncounterService>().SetEncountered("RenovationChanges", false);
				GlobalDirector.Service<HotelDataService>().Save();
			}

			return m_sceneController;
		}

		public IEnumerator PreloadData(HotelDataService dataService)
		{
			// Only logs; loading still runs again and overwrites the service data.
			if (m_preLoadedData)
			{
				Debug.LogError("Hotel data has already been loaded");
			}

			m_dataService = dataService;

			bool dataLoaded = m_dataService.Load();
			if (!dataLoaded)
			{
				// No data saved, set to default
				m_dataService.LoadDefaultData();
			}

			// Load any prefabs we know up front
			List<string> prefabsToLoad = new List<string>
			{
				k_prefabHotelLobby,
				k_prefabHotelFloor,
				k_prefabHotelFloorLocked,
				k_prefabHotelRoom,
				k_prefabHotelRoof,
				k_prefabHotelBackground,
				k_prefabHotelMidground,
				k_prefabHotelBuilders,
				k_prefabHotelClouds,
				k_prefabHotelBats,
				HotelUIController.k_prefabPathRoomUI,
				HotelUIController.k_prefabPathDecorCatalogUI,
				HotelUIController.k_prefabPathPaintCatalogUI,
				HotelUIController.k_prefabPathBuyFloorUI,
				HotelUIController.k_prefabPathRoomVignette,
				HotelUIController.k_prefabPathRushDialog,
				HotelUIController.k_prefabPathItemHighlight,
				HotelUIController.k_prefabPathRenovationProgress
			};
			// Now load all decor prefabs
			prefabsToLoad.AddRange(m_dataService.DecorDataTable.GetAllPrefabPaths());

			ResourceRequest loadRequest = null;
			foreach (string prefabPath in prefabsToLoad)
			{
				// Each asset is loaded in sequence, one frame wait at a time, to warm Unity's
				// resource cache before CreateHotel instantiates them.
				loadRequest = Resources.LoadAsync(prefabPath); // No need to keep a reference to the loaded asset
				yield return new WaitUntil(() => { return loadRequest.isDone; });
			}

			// Ready
			m_preLoadedData = true;
		}

		public void PurchaseFloor(LocalDirector localDirector, HotelView hotelView)
		{
			// Get the lowest locked floor
			HotelFloorView floorToUnlock = null;
			// Floor views are in ascending order, so the first locked one found is the lowest.
			foreach (HotelFloorView floorView in hotelView.m_floorViews)
			{
				if (floorView.m_data.m_state == HotelFloorData.State.Locked)
				{
					floorToUnlock = floorView;
					break;
				}
			}

			if (floorToUnlock == null)
			{
				Debug.LogError("Failed to find a locked floor to purchase");
				return;
			}

			// Set the data state, but don't update data with any rooms, this is handled
			// by the floor creation, that will add default room data
			floorToUnlock.m_data.m_state = HotelFloorData.State.Unlocked;

			// Move the unlocked floor from the locked floors to the regular floors
			// In this way we preserve the pointers already retained by the Decor catalogue
			// and other objects
			hotelView.AddNewUnlockedFloor(floorToUnlock);

			// Update the gift state of the new rooms
			floorToUnlock.m_roomViews[0].UpdateGiftState(floorToUnlock.m_roomViews[0].m_roomData, floorToUnlock);
			floorToUnlock.m_roomViews[1].UpdateGiftState(floorToUnlock.m_roomViews[1].m_roomData, floorToUnlock);

			// Update the room lists
			hotelView.m_roomViews.Add(floorToUnlock.m_roomViews[0]);
			hotelView.m_roomViews.Add(floorToUnlock.m_roomViews[1]);

			// If we only have 1 locked floor left, create and append another locked floor
			// to initialise the next floor after that
			if (m_dataService.GetNumLockedFloors() == 1)
			{
				// We are adding from the top, but we set the last index as we only want 1 locked floor at a time
				int floorIter = m_dataService.GetNumFloors();
				HotelFloorData newFloorData = HotelDataService.GetDefaultLockedFloorData();
				m_dataService.HotelData.m_floors.Add(newFloorData);

				// Create the floor at the index after the regular floors we are yet to load
				HotelFloorView newFloor = CreateFloor(localDirector, newFloorData, hotelView.transform, floorIter + 1);
				hotelView.m_floorViews.Add(newFloor);

				// Update the roof to be above the 2 floors
				hotelView.m_roofObject.transform.localPosition = k_floorOffset * (floorIter + 2);
			}
		}

		private HotelFloorView CreateFloor(LocalDirector localDirector, HotelFloorData floorData, Transform floorContainer, int floorNumber)
		{
			// Load the floor
			GameObject floorObj = null;
			HotelFloorView floorView = null;
			if (floorData.m_state == HotelFloorData.State.Locked)
			{
				// On purchase, this will be populated with default room data. Do that here to accomodate for dynamic floor purchasing.
				floorObj = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelFloorLocked, floorContainer);
				floorObj.name = "Floor_" + floorNumber;
				floorObj.transform.localPosition = k_floorOffset * floorNumber;

				floorView = floorObj.GetComponentOrAssert<HotelFloorView>();

				// On purchase, this will be populated with default room data
				floorData.m_rooms = new List<HotelRoomData>
				{
					HotelRoomData.GetDefaultRoomData(floorNumber * 2 - 1),
					HotelRoomData.GetDefaultRoomData(floorNumber * 2)
				};

				List<HotelRoomView> roomViews = new List<HotelRoomView>();
				int roomIter = 0;
				foreach (HotelRoomData roomData in floorData.m_rooms)
				{
					roomViews.Add(CreateRoom(localDirector, floorData.m_rooms[roomIter], floorView, floorNumber, floorData.m_rooms[roomIter].m_roomNumber));
					roomIter++;
				}
				floorView.Initialise(floorData, floorNumber, roomViews);
			}
			else
			{
				floorObj = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelFloor, floorContainer);
				floorObj.name = "Floor_" + floorNumber;
				floorObj.transform.localPosition = k_floorOffset * floorNumber;
				floorView = floorObj.GetComponentOrAssert<HotelFloorView>();

				// Immediately add all rooms
				List<HotelRoomView> roomViews = new List<HotelRoomView>();
				int roomIter = 0;
				foreach (HotelRoomData roomData in floorData.m_rooms)
				{
					roomViews.Add(CreateRoom(localDirector, floorData.m_rooms[roomIter], floorView, floorNumber, floorData.m_rooms[roomIter].m_roomNumber));
					roomIter++;
				}

				floorView.Initialise(floorData, floorNumber, roomViews);
			}

			return floorView;
		}

		private HotelRoomView CreateRoom(LocalDirector localDirector, HotelRoomData roomData, HotelFloorView floorView, int floorNumber, int roomNumber)
		{
			// Load the room
			GameObject roomObj = ResourceUtils.LoadAndInstantiateGameObject(k_prefabHotelRoom, floorView.transform);
			roomObj.name = "Room_" + roomNumber;
			// Odd room numbers sit on the left and even ones on the right of the floor.
			roomObj.transform.localPosition = HotelFloorView.GetRoomOffset(roomNumber);
			HotelRoomView roomView = roomObj.GetComponentOrAssert<HotelRoomView>();

			// Load decor
			string decorPath;
			HotelSceneController.RenovationTarget renovationTarget = HotelSceneController.RenovationTarget.None;
			// Matched by floor and room number, so only the room under renovation leaves its
			// target decor slot empty.
			if (m_renovationData != null && m_renovationData.m_floor == floorNumber && m_renovationData.m_room == roomNumber)
			{
				renovationTarget = m_renovationData.m_renovationTarget;
			}

			GameObject decorLeftObj = null;
			GameObject decorMiddleObj = null;
			GameObject decorRightObj = null;
			if (renovationTarget != HotelSceneController.RenovationTarget.DecorLeft)
			{
				decorPath = k_decorPrefabBasePath + m_dataService.GetDecorPrefabName(roomData.m_decorLeft);
				decorLeftObj = ResourceUtils.LoadAndInstantiateGameObject(decorPath, roomView.transform);
			}

			if (renovationTarget != HotelSceneController.RenovationTarget.DecorMiddle)
			{
				decorPath = k_decorPrefabBasePath + m_dataService.GetDecorPrefabName(roomData.m_decorMiddle);
				decorMiddleObj = ResourceUtils.LoadAndInstantiateGameObject(decorPath, roomView.transform);
				decorMiddleObj.transform.localPosition = Vector3.zero;
			}

			if (renovationTarget != HotelSceneController.RenovationTarget.DecorRight)
			{
				decorPath = k_decorPrefabBasePath + m_dataService.GetDecorPrefabName(roomData.m_decorRight);
				decorRightObj = ResourceUtils.LoadAndInstantiateGameObject(decorPath, roomView.transform);

				// Hacky way to mirror the Decor
				decorRightObj.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
			}

			roomView.Initialise(localDirector, m_hotelView, floorNumber, roomNumber, floorView, roomData, decorLeftObj, decorMiddleObj, decorRightObj);
			return roomView;
		}
	}

	public sealed class HotelFloorView : MonoBehaviour
	{
		[SerializeField] private GameObject[] m_lockedObjects = null;
		public List<HotelRoomView> m_roomViews { get; private set; }
		public int m_floorNumber { get; private set; }
		public HotelFloorData m_data { get; private set; }
		public const float k_roomXOffset = 4.25f;

		public void Initialise(HotelFloorData floorData, int floorNumber, List<HotelRoomView> roomViews)
		{
			m_data = floorData;
			m_floorNumber = floorNumber;
			m_roomViews = roomViews;
		}

		public static Vector3 GetRoomOffset(int roomNumber)
		{
			Vector3 roomOffset = Vector3.zero;
			// C# remainder is negative for negative numbers, so those reach the default error
			// case.
			switch (roomNumber % 2)
			{
				case 1:
					roomOffset.x = -k_roomXOffset;
					break;
				case 0:
					roomOffset.x = k_roomXOffset;
					break;
				default:
					Debug.LogErrorFormat("Invalid room index '{0}'", roomNumber);
					break;
			}
			return roomOffset;
		}

		public void ClearLockedObjects()
		{
			if (m_lockedObjects != null)
			{
				foreach (GameObject lockObject in m_lockedObjects)
				{
					GameObject.Destroy(lockObject);
				}
			}
		}
	}
}
