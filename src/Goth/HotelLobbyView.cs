/*
 * Drives the hotel lobby: it raises the two decorative towers as floors are added, and it runs the
 * lobby info button. Initialise must run first, because it fetches the services every click
 * handler uses. The info button opens a special offer dialog whose confirm button either opens a
 * pending room gift or sends the player to a room to renovate. m_roomsWithGifts is shared with
 * HotelRoomView: GiftAvailable adds rooms to it, and a room removes itself when its gift is
 * opened.
 */
using CoreFramework;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Goth {
	public sealed class HotelLobbyView : MonoBehaviour {
		/// <summary>
		/// Floors the base tower art already covers. Only floors above this count add segments.
		/// </summary>
		private const int k_baseNumFloors = 5;
		private const float k_heightHotelFloor = 5f;
		private const float k_heightTowerSegmentLeft = 4.36f;
		/// <summary>
		/// The two towers use different segment heights, so the same added height gives each tower
		/// its own segment count.
		/// </summary>
		private const float k_heightTowerSegmentRight = 3.487f;

		private GothDialogService m_dialogService;
		private HotelView m_hotelView;
		private HotelCameraController m_cameraController;
		private SpecialOfferDialog m_specialDialog;
		private LocalisationService m_localizationService;
		private AnalyticsService m_analyticsService;
		private HotelDataService m_dataService;

		[SerializeField]
		private TextMeshProUGUI m_lobbyHintText = null;
		[SerializeField]
		private Transform m_containerBuilders = null;
		[SerializeField]
		private Transform m_lobbyFocusPosition = null;

		[Space(k_heightHotelFloor)]
		[Header("LeftTower")]
		[SerializeField]
		private GameObject m_objectLeftTowerRoof = null;
		[SerializeField]
		private Transform m_containerLeftTower = null;
		[SerializeField]
		private GameObject m_objectLeftTowerTop = null;

		[Space(k_heightHotelFloor)]
		[Header("RightTower")]
		[SerializeField]
		private GameObject m_objectRightTowerRoof = null;
		[SerializeField]
		private Transform m_containerRightTower = null;
		[SerializeField]
		private GameObject m_objectRightTowerTop = null;

		/// <summary>
		/// Cached in Awake from the builders container, so it keeps the position that container has
		/// at load time.
		/// </summary>
		private Vector3 m_buildersPosition = Vector3.zero;

		/// <summary>
		/// Public and shared. GiftAvailable adds at most one room per call, and
		/// HotelRoomView.UnlockedGiftButtonClicked removes its own entry.
		/// </summary>
		public List<HotelRoomView> m_roomsWithGifts = new List<HotelRoomView>();

		[SerializeField]
		private List<ParticleSystem> m_particlesAmbient = new List<ParticleSystem>();
		[SerializeField]
		private List<GameObject> m_objectsLeftTowerSegments = new List<GameObject>();
		[SerializeField]
		private List<GameObject> m_objectsRightTowerSegments = new List<GameObject>();

		public event System.Action OnLobbyClicked;

		public Vector3 BuildersPosition { get { return m_buildersPosition; } }
		public Vector3 LobbyFocusPosition { get { return m_lobbyFocusPosition.position; } }

		void Awake()
		{
			m_buildersPosition = m_containerBuilders.transform.position;
		}

		public void Initialise( int numFloors, HotelView hotelView )
		{
			m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;
			m_localizationService = GlobalDirector.Service<LocalisationService>();
			m_analyticsService = GlobalDirector.Service<AnalyticsService>();
			m_dataService = GlobalDirector.Service<HotelDataService>();
			m_hotelView = hotelView;
			m_cameraController = FindObjectOfType<HotelCameraController>();

			// Add extra Segments to show progress of rebuilding Tower
			int numFloorsAfterStart = numFloors - k_baseNumFloors;

			// With five floors or fewer the towers are left unchanged. For example, 8 floors give
			// 3 extra floors, which is 15 units. The left tower gets FloorToInt(15 / 4.36) = 3
			// segments and the right tower gets FloorToInt(15 / 3.487) = 4.
			if ( numFloorsAfterStart > 0 )
			{
				float addedHeightForFloors = numFloorsAfterStart * k_heightHotelFloor;

				int leftSegmentCount = Mathf.FloorToInt( addedHeightForFloors / k_heightTowerSegmentLeft );
				int rightSegmentCount = Mathf.FloorToInt( addedHeightForFloors / k_heightTowerSegmentRight );

				GameObject towerSegment = null;
				Vector3 segmentPosition;

				// The i-th segment is a random prefab placed (i + 1) segment heights above the top
				// marker. The first segment sits one height above the top, so the segments stack
				// without overlapping.
				for ( int i = 0; i < leftSegmentCount; ++i )
				{
					// Instantiate and position Tower Segment at Top
					towerSegment = Instantiate( m_objectsLeftTowerSegments.GetRandom(), m_containerLeftTower );
					segmentPosition = m_objectLeftTowerTop.transform.localPosition;
					segmentPosition.y += ( ( i + 1 ) * k_heightTowerSegmentLeft );
					towerSegment.transform.localPosition = segmentPosition;
				}

				// Move up Roof
				segmentPosition = m_objectLeftTowerRoof.transform.localPosition;
				// The roof rises by the total stacked height so it caps the new segments. Three
				// left segments raise it by 13.08.
				segmentPosition.y += leftSegmentCount * k_heightTowerSegmentLeft;
				m_objectLeftTowerRoof.transform.localPosition = segmentPosition;

				for ( int i = 0; i < rightSegmentCount; ++i )
				{
					towerSegment = Instantiate( m_objectsRightTowerSegments.GetRandom(), m_containerRightTower );
					segmentPosition = m_objectRightTowerTop.transform.localPosition;
					segmentPosition.y += ( ( i + 1 ) * k_heightTowerSegmentRight );
					towerSegment.transform.localPosition = segmentPosition;
				}

				segmentPosition = m_objectRightTowerRoof.transform.localPosition;
				segmentPosition.y += rightSegmentCount * k_heightTowerSegmentRight;
				m_objectRightTowerRoof.transform.localPosition = segmentPosition;
			}
		}

		public void SetAmbientParticlesState( bool active )
		{
			// Every ambient system is played or stopped together.
			foreach ( ParticleSystem particle in m_particlesAmbient )
			{
				if ( active )
				{
					particle.Play();
				}
				else
				{
					particle.Stop();
				}
			}
		}

		/// <summary>
		/// Sets the analytics parameters first, then LogEvent sends them as one uiInteraction
		/// event. It then builds the offer dialog showing the contents of the floor-above
		/// restoration loot box.
		/// </summary>
		public void LobbyInfoClick()
		{
			m_analyticsService.LogParameter("UIAction", "click");
			string uiName = "info";
			m_analyticsService.LogParameter("UIName", uiName);
			string uiLocation = string.Format("{0}_{1}", "hotelOverview", uiName);
			m_analyticsService.LogParameter("UILocation", uiLocation);
			m_analyticsService.LogParameter("UIType", "button");
			m_analyticsService.LogEvent("uiInteraction");

			m_specialDialog = m_dialogService.PushSpecialOfferDialog(null, false);
			// Clears handlers left on the reused confirm button, so only the handler added below
			// runs.
			m_specialDialog.m_ConfirmButtonObject.GetComponent<Button>().onClick.RemoveAllListeners();
			m_specialDialog.SetTitle(m_localizationService.GetLocalisedText("Dialog", "HotelRewardTitle"), "hotelGift");
			m_specialDialog.SetPicture(SpecialOfferPicture.RenovationLootbox);
			LootBoxDataLoader contentDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<LootBoxData>() as LootBoxDataLoader;
			m_specialDialog.SetItems(contentDataLoader.GetItem(LootBoxService.k_keyLootBoxRestorationFloorAbove).m_contents);
			// GiftAvailable can add a room to m_roomsWithGifts, and TriggerOpenGift then consumes
			// that entry.
			if ( GiftAvailable() )
			{
				m_specialDialog.SetCost(SpecialOfferCostType.RenovationOpen, m_localizationService.GetLocalisedText("Game", "ButtonOpen"));
				m_specialDialog.m_ConfirmButtonObject.GetComponent<Button>().onClick.AddListener(TriggerOpenGift);
			}
			else
			{
				m_specialDialog.SetCost(SpecialOfferCostType.RenovationLocked, m_localizationService.GetLocalisedText("Game", "ButtonRenovate"));
				m_specialDialog.m_ConfirmButtonObject.GetComponent<Button>().onClick.AddListener(TriggerRenovateRoom);
			}
		}

		private void TriggerOpenGift()
		{
			m_analyticsService.LogParameter("UIAction", "click");
			string uiName = "open";
			m_analyticsService.LogParameter("UIName", uiName);
			string uiLocation = string.Format("{0}_{1}", "hotelGift", uiName);
			m_analyticsService.LogParameter("UILocation", uiLocation);
			m_analyticsService.LogParameter("UIType", "button");
			m_analyticsService.LogEvent("uiInteraction");

			// With several gift rooms, one is picked at random. Random.Range's int maximum is
			// exclusive, so the index falls in 0..Count-1. With a single room, index 0 is used and
			// the list is then cleared.
			if ( m_roomsWithGifts.Count > 1 )
			{
				int randomIndex = UnityEngine.Random.Range(0, m_roomsWithGifts.Count);
				// UnlockedGiftButtonClicked removes the room from this list itself.
				m_roomsWithGifts[randomIndex].UnlockedGiftButtonClicked();
			}
			else
			{
				m_roomsWithGifts[0].UnlockedGiftButtonClicked();
				m_roomsWithGifts.Clear();
			}

			// Removing the handler after one use stops a later press of the same button from
			// opening another gift.
			m_specialDialog.m_ConfirmButtonObject.GetComponent<Button>().onClick.RemoveListener(TriggerOpenGift);
		}

		private void TriggerRenovateRoom()
		{
			// A renovation already in progress takes priority. m_room is 1-based, so room 3 maps
			// to m_roomViews index 2.
			if ( m_dataService.RenovationInProgress() )
			{
				int currentRoomsObjectIndex = m_dataService.HotelData.m_renovationData.m_room - 1;
				m_hotelView.m_hotelController.TriggerRoomClicked(m_hotelView.m_roomViews[currentRoomsObjectIndex]);
				return;
			}

			// Otherwise it focuses the first room, in floor order and then room order, that is not
			// fully renovated.
			foreach (HotelFloorView floorView in m_hotelView.m_floorViews)
			{
				foreach (HotelRoomView roomView in floorView.m_roomViews)
				{
					if (!HotelDataService.IsRoomFullyRenovated(roomView.m_roomData))
					{
						m_hotelView.m_hotelController.TriggerRoomClicked(roomView);
						return;
					}
				}
			}

			// Reached only when no room needs renovation; the handler is removed only on this
			// path.
			Button confirmButton = m_specialDialog.m_ConfirmButtonObject.GetComponent<Button>();
			confirmButton.onClick.RemoveListener(TriggerRenovateRoom);
		}

		/// <summary>
		/// Returns true at once if a gift room is already queued. Otherwise it records the first
		/// fully renovated room, other than room number 1, whose m_lootBoxAvailable is 1. Returns
		/// false if no room matches.
		/// </summary>
		private bool GiftAvailable()
		{
			if ( m_roomsWithGifts.Count >= 1 )
			{
				return true;
			}

			foreach ( HotelFloorView floorView in m_hotelView.m_floorViews )
			{
				foreach ( HotelRoomView roomView in floorView.m_roomViews )
				{
					bool roomIsRenovated = HotelDataService.IsRoomFullyRenovated(roomView.m_roomData);
					int lootBoxAvailable = roomView.m_roomData.m_lootBoxAvailable;
					if ( roomIsRenovated && lootBoxAvailable == 1 && roomView.m_roomNumber != 1 )
					{
						m_roomsWithGifts.Add(roomView);
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Raises OnLobbyClicked for whatever subscribes to lobby clicks.
		/// </summary>
		public void TriggerLobbyClicked()
		{
			OnLobbyClicked.SafeInvoke();
		}
	}
}
