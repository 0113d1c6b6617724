using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The player's accounts ("DefaultPlayerBank", "LevelAccount"), saved to BankData.json; a
	/// new player starts with the accounts of Metadata/StartupSaveData/DefaultBankData.
	/// </summary>
	public sealed class GothBankService : BankService
	{
		public GothBankService() : base("BankData.json", "Metadata/StartupSaveData/DefaultBankData")
		{
		}
	}
}
