using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace Goth
{
	/// <summary>
	/// A floor of the hotel and its two rooms. A locked floor may hold no rooms (null) until the
	/// hotel factory fills in default ones.
	/// </summary>
	public sealed class HotelFloorData : ISerializable
	{
		public enum State
		{
			Locked,
			Unlocked
		}

		private const string k_keyState = "State";
		private const string k_keyRooms = "Rooms";

		public State m_state;
		public List<HotelRoomData> m_rooms;

		public object Serialize()
		{
			List<object> rooms = null;
			if (m_rooms != null)
			{
				rooms = new List<object>();
				foreach (HotelRoomData room in m_rooms)
				{
					rooms.Add(room.Serialize());
				}
			}

			return new JsonDictionary
			{
				[k_keyState] = m_state.ToString(),
				[k_keyRooms] = rooms
			};
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> floorData = JsonWrapper.AsDictionary(data);
			m_state = JsonWrapper.AsEnum<State>(JsonWrapper.GetValueOrAssert(floorData, k_keyState));

			m_rooms = null;
			List<object> rooms = JsonWrapper.AsList(JsonWrapper.GetValueOrDefault(floorData, k_keyRooms, null));
			if (rooms != null)
			{
				m_rooms = new List<HotelRoomData>();
				foreach (object room in rooms)
				{
					HotelRoomData roomData = new HotelRoomData();
					roomData.Deserialize(room);
					m_rooms.Add(roomData);
				}
			}
		}
	}
}
