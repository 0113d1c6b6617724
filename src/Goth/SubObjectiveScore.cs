/*
 * Reads the level account's "Score" balance on each check against a fixed target, and shows only
 * the target, not the current score.
 */
using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Score at least the target in the level.
	/// </summary>
	public sealed class SubObjectiveScore : ISubObjective
	{
		private readonly BankAccount m_levelAccount;
		private readonly int m_target;

		public SubObjectiveScore(BankAccount levelAccount, int target)
		{
			m_levelAccount = levelAccount;
			m_target = target;
		}

		public bool IsCompleted()
		{
			// With a target of 500, a score of exactly 500 already counts as met.
			return m_levelAccount.GetBalance("Score") >= m_target;
		}

		public string GetTargetString()
		{
			return m_target.ToString();
		}
	}
}
