/*
 * Lists three loot box notification kinds; None is the default zero value.
 */
namespace Goth
{
	public enum LootBoxNotificationType
	{
		None,
		OnePlus,
		TwoPlus
	}
}
