namespace Goth
{
	/// <summary>
	/// Reach the end of the level; it has no target to show. Its panel shows only while the level
	/// is played (the pause screen, the death hint), so the end is not reached yet.
	/// </summary>
	public sealed class SubObjectiveEndLevel : ISubObjective
	{
		public bool IsCompleted()
		{
			return false;
		}

		public string GetTargetString()
		{
			return string.Empty;
		}
	}
}
