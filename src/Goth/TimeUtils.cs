using System.Text;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Durations as text, such as "1h 05m 09s"; a unit size above zero wraps each unit letter in a
	/// size tag.
	/// </summary>
	public static class TimeUtils
	{
		/// <summary>
		/// Leading zero units are left out and the seconds are rounded up: 3909.2 gives
		/// "1h 05m 10s", 70 gives "1m 10s" and 9 gives "9s".
		/// </summary>
		public static string GetFormattedTime(float seconds, int unitSize = 0)
		{
			int total = Mathf.Max(0, Mathf.CeilToInt(seconds));
			int hours = total / 3600;
			int minutes = (total / 60) % 60;
			StringBuilder builder = new StringBuilder();
			if (hours > 0)
			{
				AppendUnit(builder, hours.ToString(), "h", unitSize);
			}
			if (hours > 0 || minutes > 0)
			{
				AppendUnit(builder, hours > 0 ? minutes.ToString("00") : minutes.ToString(), "m", unitSize);
			}
			AppendUnit(builder, total >= 60 ? (total % 60).ToString("00") : total.ToString(), "s", unitSize);
			return builder.ToString();
		}

		/// <summary>
		/// Only the units that are not zero: 3600 gives "1h", 5430 gives "1h 30m 30s"; zero gives
		/// "0s".
		/// </summary>
		public static string GetFormattedTimeTrimmed(int seconds, int unitSize = 0)
		{
			int total = Mathf.Max(0, seconds);
			StringBuilder builder = new StringBuilder();
			if (total >= 3600)
			{
				AppendUnit(builder, (total / 3600).ToString(), "h", unitSize);
			}
			if ((total / 60) % 60 > 0)
			{
				AppendUnit(builder, ((total / 60) % 60).ToString(), "m", unitSize);
			}
			if (total % 60 > 0 || total == 0)
			{
				AppendUnit(builder, (total % 60).ToString(), "s", unitSize);
			}
			return builder.ToString();
		}

		private static void AppendUnit(StringBuilder builder, string value, string unit, int unitSize)
		{
			if (builder.Length > 0)
			{
				builder.Append(' ');
			}
			builder.Append(value);
			if (unitSize > 0)
			{
				builder.AppendFormat("<size={0}>{1}</size>", unitSize, unit);
			}
			else
			{
				builder.Append(unit);
			}
		}
	}
}
