using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;

namespace Goth
{
	/// <summary>
	/// The saved hotel: its floors in order from the lowest, the renovation in progress (null when
	/// none) and the counters the renovation timing and star rewards read.
	/// </summary>
	public sealed class HotelData : ISerializable
	{
		private const string k_keyFloors = "Floors";
		private const string k_keyNumUniqueRenovations = "NumUniqueRenovations";
		private const string k_keyRenovation = "Renovation";
		private const string k_keyPreviousNumStars = "PreviousNumStars";

		public List<HotelFloorData> m_floors = new List<HotelFloorData>();
		public int m_numUniqueRenovations;
		public HotelRenovationData m_renovationData;
		public int m_previousNumStars;

		/// <summary>
		/// Floors are unlocked from the bottom, so the number of unlocked floors is the number of
		/// the highest unlocked one.
		/// </summary>
		public int GetUnlockableFloorIndex()
		{
			int numUnlocked = 0;
			foreach (HotelFloorData floor in m_floors)
			{
				if (floor.m_state == HotelFloorData.State.Unlocked)
				{
					++numUnlocked;
				}
			}
			return numUnlocked;
		}

		public object Serialize()
		{
			List<object> floors = new List<object>();
			foreach (HotelFloorData floor in m_floors)
			{
				floors.Add(floor.Serialize());
			}

			return new JsonDictionary
			{
				[k_keyFloors] = floors,
				[k_keyNumUniqueRenovations] = m_numUniqueRenovations,
				[k_keyRenovation] = m_renovationData == null ? null : m_renovationData.Serialize(),
				[k_keyPreviousNumStars] = m_previousNumStars
			};
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> hotelData = JsonWrapper.AsDictionary(data);

			m_floors = new List<HotelFloorData>();
			foreach (object floor in JsonWrapper.AsList(JsonWrapper.GetValueOrAssert(hotelData, k_keyFloors)))
			{
				HotelFloorData floorData = new HotelFloorData();
				floorData.Deserialize(floor);
				m_floors.Add(floorData);
			}

			m_numUniqueRenovations = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(hotelData, k_keyNumUniqueRenovations, 0));
			m_previousNumStars = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(hotelData, k_keyPreviousNumStars, 0));

			m_renovationData = null;
			object renovation = JsonWrapper.GetValueOrDefault(hotelData, k_keyRenovation, null);
			if (renovation != null)
			{
				m_renovationData = new HotelRenovationData();
				m_renovationData.Deserialize(renovation);
			}
		}
	}
}
