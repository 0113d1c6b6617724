using System;
using System.Collections.Generic;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Renovation durations in seconds from "Metadata/HotelRenovationDurations", one row for each
	/// number of unique renovations done; past the end the last row holds.
	/// </summary>
	public sealed class HotelRenovationDurationsTable
	{
		private List<int> m_durationSeconds = new List<int>();

		public HotelRenovationDurationsTable(TextAsset textAsset)
		{
			foreach (object seconds in JsonWrapper.AsList(JsonWrapper.ParseJsonFromTextAsset(textAsset)))
			{
				m_durationSeconds.Add(JsonWrapper.AsInt(seconds));
			}
		}

		public TimeSpan GetRenovationDuration(int numUniqueRenovations)
		{
			int row = Mathf.Min(numUniqueRenovations, m_durationSeconds.Count - 1);
			return TimeSpan.FromSeconds(m_durationSeconds[row]);
		}
	}
}
