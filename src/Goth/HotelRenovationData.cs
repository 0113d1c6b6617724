using System;
using System.Collections.Generic;
using System.Globalization;
using CoreFramework;
using CoreFramework.Json;

namespace Goth
{
	/// <summary>
	/// The renovation in progress: m_floor is 1-based, m_room is 1-based across the hotel (floor f
	/// holds rooms 2f-1 and 2f), m_timeStarted is UTC and m_targetID is the decor or paint row
	/// being put in.
	/// </summary>
	public sealed class HotelRenovationData : ISerializable
	{
		private const string k_keyFloor = "Floor";
		private const string k_keyRoom = "Room";
		private const string k_keyTarget = "Target";
		private const string k_keyTimeStarted = "TimeStarted";
		private const string k_keyTargetID = "TargetID";

		public int m_floor;
		public int m_room;
		public HotelSceneController.RenovationTarget m_renovationTarget;
		public DateTime m_timeStarted;
		public int m_targetID;

		public object Serialize()
		{
			return new JsonDictionary
			{
				[k_keyFloor] = m_floor,
				[k_keyRoom] = m_room,
				[k_keyTarget] = m_renovationTarget.ToString(),
				[k_keyTimeStarted] = m_timeStarted.ToString("o", CultureInfo.InvariantCulture),
				[k_keyTargetID] = m_targetID
			};
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> renovationData = JsonWrapper.AsDictionary(data);
			m_floor = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(renovationData, k_keyFloor));
			m_room = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(renovationData, k_keyRoom));
			m_renovationTarget = JsonWrapper.AsEnum<HotelSceneController.RenovationTarget>(JsonWrapper.GetValueOrAssert(renovationData, k_keyTarget));
			m_timeStarted = DateTime.Parse(JsonWrapper.AsString(JsonWrapper.GetValueOrAssert(renovationData, k_keyTimeStarted)), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
			m_targetID = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(renovationData, k_keyTargetID));
		}
	}
}
