using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Stops the level's time (and so its updates and tweens that follow scaled time) while a
	/// screen pauses the game.
	/// </summary>
	public sealed class PauseService : Service
	{
		public void Pause()
		{
			Time.timeScale = 0.0f;
		}

		public void Unpause()
		{
			Time.timeScale = 1.0f;
		}
	}
}
