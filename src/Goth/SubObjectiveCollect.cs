using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Collect the target number of shrunken heads; the target shows as "collected/target".
	/// </summary>
	public sealed class SubObjectiveCollect : ISubObjective
	{
		private readonly BankAccount m_levelAccount;
		private readonly int m_target;

		public SubObjectiveCollect(BankAccount levelAccount, int target)
		{
			m_levelAccount = levelAccount;
			m_target = target;
		}

		public bool IsCompleted()
		{
			return m_levelAccount.GetBalance("ShrunkenHead") >= m_target;
		}

		public string GetTargetString()
		{
			return string.Format("{0}/{1}", m_levelAccount.GetBalance("ShrunkenHead"), m_target);
		}
	}
}
