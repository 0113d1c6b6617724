using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The time spent in the level from the start of play, in seconds of scaled time, so it stands
	/// still while paused.
	/// </summary>
	public sealed class LevelTimeService : Service
	{
		private float m_time;
		private bool m_playing;

		public override void ServiceUpdate()
		{
			if (m_playing)
			{
				m_time += Time.deltaTime;
			}
		}

		public void StartPlay()
		{
			m_playing = true;
		}

		public float GetCurrentTime()
		{
			return m_time;
		}
	}
}
