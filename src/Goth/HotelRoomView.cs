/*
 * Shows one hotel room: its number, paint colours, decor slots, gift images and renovate button.
 * Initialise must run before any click handler, since it stores the room data, decor objects and
 * services. The renovate button, a room click and a confirmed locked-gift dialog all end in
 * TriggerRoom, which raises OnRoomClicked. UpdateGiftState chooses what to show from the tutorial
 * flag, the floor state, the renovation stage and m_lootBoxAvailable. Opening an unlocked gift
 * sets that value to 2, rewards a random item and saves.
 */
using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Goth {
	public sealed class HotelRoomView : MonoBehaviour {
		public delegate void RoomClickedDelegate(HotelRoomView roomView);

		[SerializeField]
		private SpriteRenderer m_backgroundSprite = null;
		[SerializeField]
		private SpriteRenderer m_gradientSprite = null;
		[SerializeField]
		private TextMeshProUGUI m_textRoomNumber = null;
		public GameObject m_giftImageLocked;
		public GameObject m_giftImageUnlocked;
		public Button m_lockedLootBoxButton;
		[SerializeField]
		private Button m_unlockedLootBoxButton = null;
		[SerializeField]
		private GameObject m_renovateButton = null;
		[SerializeField]
		private GameObject m_roomHighlight = null;
		/// <summary>
		/// Owned by this room. UpdateDecoration replaces these objects and ClearDecoration destroys
		/// them.
		/// </summary>
		private GameObject m_decorObjectLeft;
		private GameObject m_decorObjectMiddle;
		private GameObject m_decorObjectRight;

		private GothDialogService m_dialogService;
		private LootBoxService m_lootBoxService;
		private HotelView m_hotelView;
		private HotelDataService m_dataService;
		private LocalisationService m_localizationService;

		/// <summary>
		/// GetMissionName reports -1 as "hotelRenovation" and any other number as "hotelRoom" plus
		/// the number.
		/// </summary>
		public int m_roomNumber { get; private set;}
		public HotelFloorView m_floorView { get; private set;}
		public HotelRoomData m_roomData { get; private set;}

		public event RoomClickedDelegate OnRoomClicked;

		void Awake()
		{
			// Replaces the room-number font only when LanguageService returns a Cyrillic font;
			// otherwise the prefab's font stays.
			TMP_FontAsset cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
			if ( cyrillicFont != null )
			{
				m_textRoomNumber.font = cyrillicFont;
			}
		}

		public void Initialise(LocalDirector localDirector, HotelView hotelView, int floorNumber, int roomNumber, HotelFloorView floorView,
							   HotelRoomData roomData, GameObject decorObjectLeft, GameObject decorObjectMiddle, GameObject decorObjectRight)
		{
			m_roomNumber = roomNumber;
			m_floorView = floorView;
			m_roomData = roomData;
			m_decorObjectLeft = decorObjectLeft;
			m_decorObjectMiddle = decorObjectMiddle;
			m_decorObjectRight = decorObjectRight;
			m_dataService = GlobalDirector.Service<HotelDataService>();
			m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;
			m_lootBoxService = GlobalDirector.Service<LootBoxService>();
			m_localizationService = GlobalDirector.Service<LocalisationService>();

			m_hotelView = hotelView;
			m_textRoomNumber.text = m_roomNumber.ToString();
			m_lockedLootBoxButton.onClick.AddListener(LockedGiftButtonClicked);
			m_unlockedLootBoxButton.onClick.AddListener(UnlockedGiftButtonClicked);
			Color primaryColour, secondaryColour;
			// Colours come from the saved background ID, so the paint matches the stored data.
			m_dataService.GetRoomColours(roomData.m_backgroundID, out primaryColour, out secondaryColour);
			SetPaintColours(primaryColour, secondaryColour);

		}

		/// <summary>
		/// Opens the same offer dialog as the lobby, but only with the renovate option.
		/// </summary>
		public void LockedGiftButtonClicked()
		{
			SpecialOfferDialog specialOfferDialog = m_dialogService.PushSpecialOfferDialog(null, false);

			// Exit stays blocked while the dialog is open. HandleRenovateFromLockedGiftDialog
			// re-enables it on any result.
			m_hotelView.m_hotelController.ModifyAllowExit(false);

			specialOfferDialog.m_ConfirmButtonObject.GetComponent<Button>().onClick.RemoveAllListeners();
			specialOfferDialog.SetTitle(m_localizationService.GetLocalisedText("Dialog", "HotelRewardTitle"), "hotelGift");
			specialOfferDialog.SetPicture(SpecialOfferPicture.RenovationLootbox);
			LootBoxDataLoader contentDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<LootBoxData>() as LootBoxDataLoader;
			specialOfferDialog.SetItems(contentDataLoader.GetItem(LootBoxService.k_keyLootBoxRestorationFloorAbove).m_contents);
			specialOfferDialog.SetCost(SpecialOfferCostType.RenovationLocked, m_localizationService.GetLocalisedText("Game", "ButtonRenovate"));
			// The handler unsubscribes itself, so each dialog's result is handled once.
			specialOfferDialog.OnDialogResult += HandleRenovateFromLockedGiftDialog;

			AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
			analyticsService.LogParameter("UIAction", "click");
			string uiName = "info";
			analyticsService.LogParameter("UIName", uiName);
			string uiLocation = string.Format("{0}_{1}", "hotelGift", uiName);
			analyticsService.LogParameter("UILocation", uiLocation);
			analyticsService.LogParameter("UIType", "button");
			analyticsService.LogEvent("uiInteraction");
		}

		private void HandleRenovateFromLockedGiftDialog(SpecialOfferDialog specialOfferDialog, bool isConfirm)
		{
			specialOfferDialog.OnDialogResult -= HandleRenovateFromLockedGiftDialog;
			m_hotelView.m_hotelController.ModifyAllowExit(true);

			// Only a confirm sends the player to the room. A cancel only restores exit.
			if ( isConfirm )
			{
				TriggerRoom();
			}
		}

		public void UnlockedGiftButtonClicked()
		{
			// Set before UpdateGiftState below, so the room no longer matches the
			// m_lootBoxAvailable == 1 branch that shows the unlocked gift.
			m_roomData.m_lootBoxAvailable = 2;
			// Keeps the lobby's gift queue in step with this room. List.Remove returns false if
			// the room is not in the list.
			m_hotelView.LobbyView.m_roomsWithGifts.Remove(this);

			// The box depends on the floor. One random item is rewarded, shown in the loot box
			// dialog, and then saved together with the new gift state.
			LootBoxData lootBoxData = m_lootBoxService.GetFloorDependantBox(m_hotelView, this);
			LootBoxContentsData itemData = lootBoxData.GetRandomizedItem();
			m_lootBoxService.RewardLootBoxItem(itemData);

			m_dialogService.PushLootBoxDialog(lootBoxData, itemData, null);

			UpdateGiftState(m_roomData, m_floorView);

			GlobalDirector.Service<HotelDataService>().Save(false);
		}

		public void UpdateGiftState(HotelRoomData roomData, HotelFloorView floorView)
		{
			// Nothing changes until the "TutorialHotel5" encounter has happened. After that the
			// branches are checked in order and the first match wins.
			if ( !GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel5") )
			{
				return;
			}

			// A floor without data shows the locked gift and the renovate button.
			if ( floorView.m_data == null )
			{
				m_giftImageUnlocked.SetActive(false);
				m_giftImageLocked.SetActive(true);
				m_renovateButton.SetActive(true);
			}
			else if ( roomData.m_roomNumber == 1 )
			{
				// Room number 1 keeps its current images untouched.
				return;
			}
			else if ( floorView.m_data != null && floorView.m_data.m_state == HotelFloorData.State.Locked )
			{
				m_giftImageUnlocked.SetActive(false);
				m_giftImageLocked.SetActive(false);
				m_renovateButton.SetActive(false);
			}
			else if ( HotelDataService.IsRoomFullyRenovated(roomData) && roomData.m_lootBoxAvailable == 1 )
			{
				m_giftImageUnlocked.SetActive(true);
				m_giftImageLocked.SetActive(false);
				m_renovateButton.SetActive(false);
			}
			else if ( HotelDataService.IsRoomFullyRenovated(roomData) && roomData.m_lootBoxAvailable == 0 )
			{
				m_giftImageUnlocked.SetActive(false);
				m_giftImageLocked.SetActive(false);
				m_renovateButton.SetActive(false);
			}
			else
			{
				// The index is only computed when a renovation is in progress, because &&
				// short-circuits. m_room is 1-based, as in the lobby.
				bool thisRoomBeingRenovated = m_dataService.RenovationInProgress() && this == m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1];
				if ( thisRoomBeingRenovated )
				{
					m_giftImageUnlocked.SetActive(false);
					m_giftImageLocked.SetActive(false);
					m_renovateButton.SetActive(false);
				}
				else if ( roomData.m_renovationStage >= 4 )
				{
					m_giftImageUnlocked.SetActive(false);
					m_giftImageLocked.SetActive(false);
					m_renovateButton.SetActive(false);
				}
				else
				{
					m_giftImageUnlocked.SetActive(false);
					m_giftImageLocked.SetActive(true);
					m_renovateButton.SetActive(true);
				}

			}
		}

		public void TriggerRenovateButton()
		{
			SendRenovateAnalyticsEvent();

			TriggerRoom();
		}

		public void TriggerRoomClicked()
		{
			// Analytics are sent only while the controller is idle, but the room is triggered
			// either way.
			if(m_hotelView.m_hotelController.IsIdleState())
			{
				SendRenovateAnalyticsEvent();
			}

			TriggerRoom();
		}

		/// <summary>
		/// All parameters are set before LogEvent, which sends them as one uiInteraction event.
		/// </summary>
		private void SendRenovateAnalyticsEvent()
		{
			AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
			analyticsService.LogParameter("missionID", "NA");
			analyticsService.LogParameter("missionName", GetMissionName());
			analyticsService.LogParameter("missionType", "regular");
			analyticsService.LogParameter("UIAction", "click");
			string uiName = "renovate";
			analyticsService.LogParameter("UIName", uiName);
			string uiLocation = string.Format("{0}_{1}", "hotelOverview", uiName);
			analyticsService.LogParameter("UILocation", uiLocation);
			analyticsService.LogParameter("UIType", "button");
			analyticsService.LogEvent("uiInteraction");
		}

		public void TriggerRoom()
		{
			// With no subscribers, the click does nothing.
			if ( OnRoomClicked != null )
			{
				OnRoomClicked(this);
			}
		}

		public void HideGiftImages()
		{
			m_renovateButton.SetActive(false);
			m_giftImageLocked.SetActive(false);
			m_giftImageUnlocked.SetActive(false);
		}

		/// <summary>
		/// Destroys the old object and instantiates the new prefab under this room. Middle decor is
		/// reset to the local origin. Right decor is mirrored with a negative x scale, so one
		/// prefab can face the other way. Left decor keeps the prefab's own position. Other
		/// targets, such as Paint, are ignored.
		/// </summary>
		public void UpdateDecoration(HotelSceneController.RenovationTarget renovationTarget, string newDecorPrefabPath)
		{
			switch ( renovationTarget )
			{
				case HotelSceneController.RenovationTarget.DecorLeft:
					Destroy(m_decorObjectLeft);
					m_decorObjectLeft = ResourceUtils.LoadAndInstantiateGameObject(newDecorPrefabPath, this.transform);
					break;
				case HotelSceneController.RenovationTarget.DecorMiddle:
					Destroy(m_decorObjectMiddle);
					m_decorObjectMiddle = ResourceUtils.LoadAndInstantiateGameObject(newDecorPrefabPath, this.transform);
					m_decorObjectMiddle.transform.localPosition = Vector3.zero;
					break;
				case HotelSceneController.RenovationTarget.DecorRight:
					Destroy(m_decorObjectRight);
					m_decorObjectRight = ResourceUtils.LoadAndInstantiateGameObject(newDecorPrefabPath, this.transform);
					m_decorObjectRight.transform.localScale = new Vector3(-1f, 1f, 1f);
					break;
			}
		}

		/// <summary>
		/// The fields keep their references after Destroy until UpdateDecoration assigns new
		/// objects.
		/// </summary>
		public void ClearDecoration(HotelSceneController.RenovationTarget renovationTarget)
		{
			switch ( renovationTarget )
			{
				case HotelSceneController.RenovationTarget.DecorLeft:
					Destroy(m_decorObjectLeft);
					break;
				case HotelSceneController.RenovationTarget.DecorMiddle:
					Destroy(m_decorObjectMiddle);
					break;
				case HotelSceneController.RenovationTarget.DecorRight:
					Destroy(m_decorObjectRight);
					break;
			}
		}

		/// <summary>
		/// Only stores the ID in the room data; SetPaintColours applies the colours separately.
		/// </summary>
		public void UpdatePaint(int paintID)
		{
			m_roomData.m_backgroundID = paintID;
		}

		/// <summary>
		/// The primary colour tints the background sprite and the secondary colour tints the
		/// gradient sprite.
		/// </summary>
		public void SetPaintColours(Color targetColour, Color targetSecondaryColour)
		{
			m_backgroundSprite.color = targetColour;
			m_gradientSprite.color = targetSecondaryColour;
		}

		string GetMissionName()
		{
			return m_roomNumber == -1 ? "hotelRenovation" : "hotelRoom" + m_roomNumber.ToString();
		}
	}
}
