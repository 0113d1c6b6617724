using System.Collections.Generic;
using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The level's objectives, made from its data: reaching the end, then a score, a number of
	/// shrunken heads and a time for those targets the level sets.
	/// </summary>
	public sealed class ObjectivesService : Service
	{
		private readonly List<ISubObjective> m_objectives = new List<ISubObjective>();

		public void Initialise(LevelData levelData, LevelTimeService timeService)
		{
			BankAccount levelAccount = GlobalDirector.Service<BankService>().GetAccount("LevelAccount");

			m_objectives.Clear();
			m_objectives.Add(new SubObjectiveEndLevel());

			if (levelData.m_targetScore > 0)
			{
				m_objectives.Add(new SubObjectiveScore(levelAccount, levelData.m_targetScore));
			}

			if (levelData.m_targetCollect > 0)
			{
				m_objectives.Add(new SubObjectiveCollect(levelAccount, levelData.m_targetCollect));
			}

			if (levelData.m_targetTime > 0)
			{
				m_objectives.Add(new SubObjectiveTime(timeService, levelData.m_targetTime));
			}
		}

		public List<ISubObjective> GetObjectives()
		{
			return m_objectives;
		}
	}
}
