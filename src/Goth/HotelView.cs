using System.Collections.Generic;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The built hotel: its floors, the rooms of its unlocked floors in room order, roof, lobby
	/// and builders. Room and lobby clicks go to the scene controller.
	/// </summary>
	public sealed class HotelView : MonoBehaviour
	{
		public HotelSceneController m_hotelController { get; private set; }
		public List<HotelFloorView> m_floorViews { get; private set; }
		public List<HotelRoomView> m_roomViews { get; private set; }
		public GameObject m_roofObject { get; private set; }
		public HotelLobbyView LobbyView { get; private set; }

		private HotelBuildersView m_builders;

		public void Initialise(HotelSceneController hotelController, List<HotelFloorView> floorViews, GameObject roofObject, HotelLobbyView lobbyView, HotelBuildersView builders)
		{
			m_hotelController = hotelController;
			m_floorViews = floorViews;
			m_roofObject = roofObject;
			LobbyView = lobbyView;
			m_builders = builders;
			m_builders.Initialise(lobbyView.BuildersPosition);

			m_roomViews = new List<HotelRoomView>();
			foreach (HotelFloorView floorView in m_floorViews)
			{
				if (floorView.m_data.m_state == HotelFloorData.State.Unlocked)
				{
					AddNewUnlockedFloor(floorView);
					m_roomViews.AddRange(floorView.m_roomViews);
				}
			}

			LobbyView.OnLobbyClicked += m_hotelController.TriggerLobbyClicked;

			// Each room shows its gift or renovate button from the start, once all rooms are known.
			foreach (HotelFloorView floorView in m_floorViews)
			{
				foreach (HotelRoomView roomView in floorView.m_roomViews)
				{
					roomView.UpdateGiftState(roomView.m_roomData, floorView);
				}
			}
		}

		/// <summary>
		/// Makes the rooms of a floor that has just been unlocked clickable; the caller adds them
		/// to m_roomViews.
		/// </summary>
		public void AddNewUnlockedFloor(HotelFloorView floorView)
		{
			foreach (HotelRoomView roomView in floorView.m_roomViews)
			{
				roomView.OnRoomClicked += m_hotelController.TriggerRoomClicked;
			}
		}

		/// <summary>
		/// Builders stand at the slot being renovated (side decor offset to its side), or idle at
		/// the lobby when nothing is renovating. They arrive with the reveal burst, unless told not
		/// to as the hotel loads.
		/// </summary>
		public void RefreshBuilders(HotelDataService dataService, bool reveal = true)
		{
			if (!dataService.RenovationInProgress())
			{
				m_builders.TriggerIdle();
				return;
			}

			HotelRenovationData renovationData = dataService.HotelData.m_renovationData;
			Vector3 position = m_roomViews[renovationData.m_room - 1].transform.position;
			if (renovationData.m_renovationTarget == HotelSceneController.RenovationTarget.DecorLeft)
			{
				position.x -= HotelBuildersView.k_sideDecorOffset;
			}
			else if (renovationData.m_renovationTarget == HotelSceneController.RenovationTarget.DecorRight)
			{
				position.x += HotelBuildersView.k_sideDecorOffset;
			}

			m_builders.TriggerBuilding(position, !reveal);
		}

		private void OnDestroy()
		{
			if (m_builders != null)
			{
				m_builders.Dispose();
			}
		}
	}
}
