namespace Goth
{
	/// <summary>
	/// Reach the end of the level; it has no target to show.
	/// </summary>
	public sealed class SubObjectiveEndLevel : ISubObjective
	{
		private readonly LevelController m_levelController;

		public SubObjectiveEndLevel(LevelController levelController)
		{
			m_levelController = levelController;
		}

		public bool IsCompleted()
		{
			return m_levelController.IsLevelComplete();
		}

		public string GetTargetString()
		{
			return string.Empty;
		}
	}
}
