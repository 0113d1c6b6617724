/*
 * Holds the player's hotel save state and the static tables the hotel needs, and turns that state
 * into renovation timing, rush costs and local notifications. The constructor registers the
 * service with SaveDataService and OnUnregister removes it. OnCompleteInitialisation must run
 * first, because it caches TimeService and builds the decor, paint and renovation-duration tables
 * that later lookups index into. Load reads the encrypted persistent file into HotelData, then
 * reads the rush-cost coefficients from a resource; it returns false when no save exists so the
 * caller can fall back to LoadDefaultData. SetRenovating creates the renovation record in
 * HotelData and saves, and the timing, rush-cost and pause-notification code reads that record
 * back.
 */
using CoreFramework;
using CoreFramework.Json;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Goth
{
	public sealed class HotelDataService : Service, ISavable, ISerializable
	{
		// MEMBERS
		private const bool k_encrypted = true;
		private const string k_filePath = "HotelData.json";
		
		private const string k_hotelDefaultResourcePath = "Metadata/StartupSaveData/DefaultHotelData";
		private const string k_filePathServiceData = @"Metadata/HotelServiceData";
		private const string k_decorDataPath = @"Metadata/Decor";
		private const string k_paintDataPath = @"Metadata/Paint";
		private const string k_renovationDurationsDataPath = @"Metadata/HotelRenovationDurations";

		private const string k_keyRushCostCoeffSecond = "RushCostCoefficientSecond";
		private const string k_keyRushCostCoeffMinute = "RushCostCoefficientMinute";
		private const string k_keyRushCostCoeffHour = "RushCostCoefficientHour";
		private const string k_keyRushCostCoeffDay = "RushCostCoefficientDay";
		private const string k_keyRushCostCoeffWeek = "RushCostCoefficientWeek";

		private TimeService m_timeService;
		private HotelData m_hotelData = new HotelData();
		private DecorDataTable m_decorDataTable;
		private PaintDataTable m_paintDataTable;
		private HotelRenovationDurationsTable m_renovationDurationsDataTable;

		private ILocalNotificationsService m_localNotificationsService;
		private LocalisationService m_localisationService;

		/// <summary>
		/// These are the rush-cost anchors set by LoadServiceData; they stay 0 if the service data
		/// asset is missing, which makes every rush cost 0.
		/// </summary>
		private int m_rushCostCoeffSecond = 0;
		private int m_rushCostCoeffMinute = 0;
		private int m_rushCostCoeffHour = 0;
		private int m_rushCostCoeffDay = 0;
		private int m_rushCostCoeffWeek = 0;

		// PROPERTIES
		public HotelData HotelData { get { return m_hotelData; } }

		public DecorDataTable DecorDataTable { get { return m_decorDataTable; } }
		public PaintDataTable PaintDataTable { get { return m_paintDataTable; } }

		// METHODS
		public HotelDataService()
		{
			// This needs SaveDataService to be reachable through GlobalDirector before the
			// constructor runs.
			RegisterSavable();
		}

		public string GetDecorPrefabName(int decorIndex)
		{
			// This depends on m_decorDataTable, which exists only after OnCompleteInitialisation.
			DecorData data = m_decorDataTable.GetData(decorIndex);
			return data.m_prefabName;
		}

		public int GetNumFloors()
		{
			return m_hotelData.m_floors.Count;
		}

		/// <summary>
		/// The factory calls this after a floor purchase and appends a new locked floor when the
		/// count drops to 1.
		/// </summary>
		public int GetNumLockedFloors()
		{
			int numLockedFloors = 0;
			foreach (HotelFloorData floor in m_hotelData.m_floors)
			{
				if (floor.m_state == HotelFloorData.State.Locked)
				{
					++numLockedFloors;
				}
			}

			return numLockedFloors;
		}

		public static HotelFloorData GetDefaultLockedFloorData()
		{
			// Default data for a locked floor
			HotelFloorData floorData = new HotelFloorData();
			floorData.m_state = HotelFloorData.State.Locked;
			// Rooms stay null here; the factory's CreateFloor gives a locked floor its two default
			// rooms when it builds it.
			floorData.m_rooms = null;
			return floorData;
		}

		public void IncrementUniqueRenovations()
		{
			// GetRenovationDuration looks up the duration by this count, so each increment can
			// change how long the next renovation takes.
			m_hotelData.m_numUniqueRenovations++;
		}

		public static bool IsRoomFullyRenovated(HotelRoomData roomData)
		{
			// A room is complete only when all three decor slots and the paint are off their
			// starting indices; a single starting slot makes this false.
			return (!DecorData.IsStartingDecorIndex(roomData.m_decorLeft)) &&
					(!DecorData.IsStartingDecorIndex(roomData.m_decorMiddle)) &&
					(!DecorData.IsStartingDecorIndex(roomData.m_decorRight)) &&
					(!PaintData.IsStartingPaintIndex(roomData.m_backgroundID));
		}

		public void GetRoomColours(int backgroundID, out Color primaryPaintColour, out Color secondaryPaintColour)
		{
			primaryPaintColour = m_paintDataTable.GetData(backgroundID).m_primaryColour;
			secondaryPaintColour = m_paintDataTable.GetData(backgroundID).m_secondaryColour;
		}

		public void DebugResetHotel()
		{
			// This replaces the in-memory hotel with the bundled defaults and writes them out at
			// once, discarding the existing save.
			LoadDefaultData();
			Save();
		}

		// ISAVABLE IMPLEMENTATION
		public bool Load()
		{
			bool success = false;
			// A missing file leaves m_hotelData untouched and the method returns false.
			if (FileSystem.DoesFileExist(k_filePath, FileSystem.Location.Persistent))
			{
				Dictionary<string, object> jsonData = JsonWrapper.ParseJsonFile(k_filePath, k_encrypted);
				m_hotelData.Deserialize(jsonData);

				success = true;
			}

			// This runs whether or not a save exists, so the rush coefficients are set on every
			// load.
			LoadServiceData();

			return success;
		}

		public void Save(bool immediate = false)
		{
			Dictionary<string, object> jsonData = (Dictionary<string, object>)Serialize();
			GlobalDirector.Service<SaveDataService>().Save(k_filePath, jsonData, immediate, k_encrypted);
		}

		public void RegisterSavable()
		{
			GlobalDirector.Service<SaveDataService>().RegisterSavable(this);
		}

		public void LoadDefaultData()
		{
			TextAsset defaultDataAsset = Resources.Load<TextAsset>(k_hotelDefaultResourcePath);
			if (defaultDataAsset != null)
			{
				object jsonData = JsonWrapper.ParseJsonFromTextAsset(defaultDataAsset);
				// Defaults go through Deserialize, so they fill HotelData the same way a saved
				// file does.
				Deserialize(jsonData);
			}
			else
			{
				Debug.LogWarningFormat("Failed to load default data from: {0}", k_hotelDefaultResourcePath);
			}
		}

		public string GetRelativeFilePath()
		{
			return k_filePath;
		}

		public void SetRenovating(HotelRoomView targetRoom, HotelSceneController.RenovationTarget renovationTarget, int targetID)
		{
			// A new object replaces any earlier record, so only one renovation is tracked at a
			// time; saving at once lets it resume after a restart.
			m_hotelData.m_renovationData = new HotelRenovationData();
			m_hotelData.m_renovationData.m_floor = targetRoom.m_floorView.m_floorNumber;
			m_hotelData.m_renovationData.m_room = targetRoom.m_roomNumber;
			m_hotelData.m_renovationData.m_renovationTarget = renovationTarget;
			m_hotelData.m_renovationData.m_timeStarted = m_timeService.GetUTCNow();
			m_hotelData.m_renovationData.m_targetID = targetID;
			Save();
		}

		public bool RenovationInProgress()
		{
			// A null record means no renovation. GetRenovationTimeRemaining reads the record
			// directly, so callers check this first, as OnApplicationPause does.
			return m_hotelData.m_renovationData != null;
		}

		public TimeSpan GetRenovationDuration()
		{
			return m_renovationDurationsDataTable.GetRenovationDuration(m_hotelData.m_numUniqueRenovations);
		}

		public int GetRenovationRushCost(int secondsRemaining)
		{
			// The cost is piecewise linear in the remaining seconds. Up to 60 s it is the flat
			// second coefficient. After that it follows straight lines: minute to hour over
			// 60–3600 s, hour to day over 3600–86400 s, and day to week from 86400 s onward,
			// rounded to an int. For example, with minute 10 and hour 40, 1830 s gives 10 + 30 ×
			// 1770 / 3540 = 25. Past 604800 s the last line keeps extrapolating beyond the week
			// value.
			int rushCost = 0;

			if (secondsRemaining == 0)
			{
				rushCost = 0;
			}
			// Negative remaining time lands here, so an overdue renovation costs the second
			// coefficient.
			else if (secondsRemaining <= 60)
			{
				rushCost = m_rushCostCoeffSecond;
			}
			else if (secondsRemaining <= 3600)
			{
				// lerp minute to hour coefficient over 1 minute to 1 hour
				rushCost = Mathf.RoundToInt((((float)m_rushCostCoeffHour - m_rushCostCoeffMinute) / 3540f) * (secondsRemaining - 60f) + m_rushCostCoeffMinute);
			}
			else if (secondsRemaining <= 86400)
			{
				// lerp hour to day coefficient over 1 hour to 1 day
				rushCost = Mathf.RoundToInt((((float)m_rushCostCoeffDay - m_rushCostCoeffHour) / 82800f) * (secondsRemaining - 3600f) + m_rushCostCoeffHour);
			}
			else
			{
				// lerp day to week coefficient over 1 day to 1 week
				rushCost = Mathf.RoundToInt((((float)m_rushCostCoeffWeek - m_rushCostCoeffDay) / 518400f) * (secondsRemaining - 86400f) + m_rushCostCoeffDay);
			}

			return rushCost;
		}

		public float GetRenovationTimeRemaining()
		{
			// This is start + duration − now in seconds, and it goes negative once the renovation
			// is overdue. It needs an active renovation record.
			return (float)(m_hotelData.m_renovationData.m_timeStarted + GetRenovationDuration() - m_timeService.GetUTCNow()).TotalSeconds;
		}

		public void DebugFastForwardRenovation()
		{
			HotelRenovationData renovationData = m_hotelData.m_renovationData;
			if (renovationData == null)
			{
				Debug.LogWarning("No active renovation to fast forward");
				return;
			}

			// Moving the start back by one duration makes start + duration equal the old start.
			// The remaining time becomes minus the time already elapsed, so the renovation reads
			// as finished.
			renovationData.m_timeStarted -= GetRenovationDuration();
			Save();
		}

		// ISERIALIZABLE IMPLEMENTATION
		public object Serialize()
		{
			return m_hotelData.Serialize();
		}

		public void Deserialize(object data)
		{
			m_hotelData.Deserialize(data);
		}

		// SERVICE IMPLEMENTATION
		public override void OnCompleteInitialisation()
		{
			base.OnCompleteInitialisation();

			// SetRenovating and the timing methods use this cached clock, so they only work after
			// initialisation.
			m_timeService = GlobalDirector.Service<TimeService>();

			// Load the decor data
			TextAsset decorDataAsset = Resources.Load<TextAsset>(k_decorDataPath);
			// All three tables are built from Resources text assets here and are used by the
			// lookups above.
			m_decorDataTable = new DecorDataTable(decorDataAsset);

			// Load the paint data
			TextAsset paintDataAsset = Resources.Load<TextAsset>(k_paintDataPath);
			m_paintDataTable = new PaintDataTable(paintDataAsset);

			TextAsset renovationDurationsDataAsset = Resources.Load<TextAsset>(k_renovationDurationsDataPath);
			m_renovationDurationsDataTable = new HotelRenovationDurationsTable(renovationDurationsDataAsset);

			m_localisationService = GlobalDirector.Service<LocalisationService>();
			m_localNotificationsService = GlobalDirector.Service<NullNotificationService>();
		}

		public override void OnUnregister()
		{
			UnregisterSavable();
		}

		private void UnregisterSavable()
		{
			GlobalDirector.Service<SaveDataService>().UnregisterSavable(this);
		}

		private void LoadServiceData()
		{
			// If the asset is missing, an error is logged and the coefficients keep their current
			// values.
			TextAsset serviceDataAsset = Resources.Load(k_filePathServiceData) as TextAsset;
			if (serviceDataAsset == null)
			{
				Debug.LogErrorFormat("Failed to load HotelDataService data from '{0}'", k_filePathServiceData);
				return;
			}

			object parsedData = JsonWrapper.ParseJsonFromTextAsset(serviceDataAsset);
			Dictionary<string, object> data = JsonWrapper.AsDictionary(parsedData);
			// Each key is required: it is fetched with GetValueOrAssert and converted with AsInt.
			m_rushCostCoeffSecond = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(data, k_keyRushCostCoeffSecond));
			m_rushCostCoeffMinute = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(data, k_keyRushCostCoeffMinute));
			m_rushCostCoeffHour = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(data, k_keyRushCostCoeffHour));
			m_rushCostCoeffDay = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(data, k_keyRushCostCoeffDay));
			m_rushCostCoeffWeek = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(data, k_keyRushCostCoeffWeek));
		}

		public override void OnApplicationPause()
		{
			// Nothing is scheduled while no notification service has been obtained.
			if (m_localNotificationsService == null) { return; }

			// Pending notifications are cleared first and then rebuilt from the current state, so
			// each pause replaces the earlier set instead of adding to it.
			m_localNotificationsService.CancelAllNotifications();

			// ENERGY
			CurrencyItem currencyItem;
			GlobalDirector.Service<EnergyService>().m_bankAccount.GetCurrencyItem("Energy", out currencyItem);
			if (GlobalDirector.Service<EnergyService>().GetNextRefreshTime().TotalSeconds > 0)
			{
				// The minus 1 leaves out the unit the next refresh grants. With max 5 and value 2,
				// two refills follow the next one, so the notification fires at next refresh + 2 ×
				// refill rate seconds.
				int numEnergyToGive = currencyItem.m_maxValue - currencyItem.m_value - 1;
				int energyNotificationRefreshTime = (int)GlobalDirector.Service<EnergyService>().GetNextRefreshTime().TotalSeconds + (EnergyConfig.GetEnergyRefillRate() * numEnergyToGive);

				string notificationMessage = m_localisationService.GetLocalisedText("Dialog", "LocalNotificationEnergyFull");
				DateTime notificationTime = DateTime.Now.AddSeconds(energyNotificationRefreshTime);
				m_localNotificationsService.ScheduleNotification(notificationTime, notificationMessage);
			}

			// RENOVATION LOOT BOX
			if (RenovationInProgress() && GetRenovationTimeRemaining() > 0)
			{
				string notificationMessage = m_localisationService.GetLocalisedText("Dialog", "LocalNotificationDecorationComplete");
				DateTime notificationTime = DateTime.Now.AddSeconds(GetRenovationTimeRemaining());
				m_localNotificationsService.ScheduleNotification(notificationTime, notificationMessage);

				// The gift reminder is only considered while the Hotel scene is active.
				if (String.Equals(SceneManager.GetActiveScene().name, "Hotel"))
				{
					// Decoration loot box
					foreach (HotelFloorData floorData in m_hotelData.m_floors)
					{
						// Rooms are matched by number alone. The factory numbers the rooms on
						// floor n as 2n−1 and 2n, so a number identifies one room across the whole
						// hotel.
						foreach (HotelRoomData roomData in floorData.m_rooms)
						{
							// Only the room being renovated gets a gift when the renovation ends.
							if (roomData.m_roomNumber != m_hotelData.m_renovationData.m_room)
							{
								continue;
							}

							switch (m_hotelData.m_renovationData.m_renovationTarget)
							{
								case HotelSceneController.RenovationTarget.Paint:
									// A gift reminder is due when the renovated slot is the only
									// one still at its starting index and no loot box is already
									// pending.
									if (!DecorData.IsStartingDecorIndex(roomData.m_decorLeft) &&
									!DecorData.IsStartingDecorIndex(roomData.m_decorMiddle) && !DecorData.IsStartingDecorIndex(roomData.m_decorRight) &&
									PaintData.IsStartingPaintIndex(roomData.m_backgroundID) && roomData.m_lootBoxAvailable != 1)
									{
										// Schedule a notification
										string notificationMessageDecor = m_localisationService.GetLocalisedText("Dialog", "LocalNotificationRenovationGift");
										DateTime notificationTimeDecor = DateTime.Now.AddSeconds(GetRenovationTimeRemaining());
										m_localNotificationsService.ScheduleNotification(notificationTimeDecor, notificationMessageDecor);
									}
									break;
								// The decor cases apply the same rule as the paint case, each with
								// its own slot as the one still at its starting index.
								case HotelSceneController.RenovationTarget.DecorLeft:
									if (!PaintData.IsStartingPaintIndex(roomData.m_backgroundID) &&
									!DecorData.IsStartingDecorIndex(roomData.m_decorMiddle) && !DecorData.IsStartingDecorIndex(roomData.m_decorRight) &&
									DecorData.IsStartingDecorIndex(roomData.m_decorLeft) && roomData.m_lootBoxAvailable != 1)
									{
										// Schedule a notification
										string notificationMessageDecor = m_localisationService.GetLocalisedText("Dialog", "LocalNotificationRenovationGift");
										DateTime notificationTimeDecor = DateTime.Now.AddSeconds(GetRenovationTimeRemaining());
										m_localNotificationsService.ScheduleNotification(notificationTimeDecor, notificationMessageDecor);
									}
									break;
								case HotelSceneController.RenovationTarget.DecorRight:
									if (!PaintData.IsStartingPaintIndex(roomData.m_backgroundID) &&
									!DecorData.IsStartingDecorIndex(roomData.m_decorLeft) && !DecorData.IsStartingDecorIndex(roomData.m_decorMiddle) &&
									DecorData.IsStartingDecorIndex(roomData.m_decorRight) && roomData.m_lootBoxAvailable != 1)
									{
										// Schedule a notification
										string notificationMessageDecor = m_localisationService.GetLocalisedText("Dialog", "LocalNotificationRenovationGift");
										DateTime notificationTimeDecor = DateTime.Now.AddSeconds(GetRenovationTimeRemaining());
										m_localNotificationsService.ScheduleNotification(notificationTimeDecor, notificationMessageDecor);
									}
									break;
								case HotelSceneController.RenovationTarget.DecorMiddle:
									if (!PaintData.IsStartingPaintIndex(roomData.m_backgroundID) &&
									!DecorData.IsStartingDecorIndex(roomData.m_decorLeft) && !DecorData.IsStartingDecorIndex(roomData.m_decorRight) &&
									DecorData.IsStartingDecorIndex(roomData.m_decorMiddle) && roomData.m_lootBoxAvailable != 1)
									{
										// Schedule a notification
										string notificationMessageDecor = m_localisationService.GetLocalisedText("Dialog", "LocalNotificationRenovationGift");
										DateTime notificationTimeDecor = DateTime.Now.AddSeconds(GetRenovationTimeRemaining());
										m_localNotificationsService.ScheduleNotification(notificationTimeDecor, notificationMessageDecor);
									}
									break;
							}
						}
					}
				}
			}
		}
	}
}
