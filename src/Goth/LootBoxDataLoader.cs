using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The loot box table, found by box id.
	/// </summary>
	public sealed class LootBoxDataLoader : MetadataLoader<LootBoxData>
	{
		public LootBoxDataLoader() : base("Metadata/LootBoxData")
		{
		}
	}
}
