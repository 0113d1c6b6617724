using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The time spent in the level, in seconds of scaled time, so it stands still while paused.
	/// </summary>
	public sealed class LevelTimeService : Service
	{
		private float m_time;

		public override void ServiceUpdate()
		{
			m_time += Time.deltaTime;
		}

		public float GetCurrentTime()
		{
			return m_time;
		}
	}
}
