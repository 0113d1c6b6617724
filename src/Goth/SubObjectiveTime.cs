namespace Goth
{
	/// <summary>
	/// Finish within the target time; met as long as the level time has not passed it.
	/// </summary>
	public sealed class SubObjectiveTime : ISubObjective
	{
		private readonly LevelTimeService m_timeService;
		private readonly float m_target;

		public SubObjectiveTime(LevelTimeService timeService, float target)
		{
			m_timeService = timeService;
			m_target = target;
		}

		public bool IsCompleted()
		{
			return m_timeService.GetCurrentTime() <= m_target;
		}

		public string GetTargetString()
		{
			return TimeUtils.GetFormattedTime(m_target);
		}
	}
}
