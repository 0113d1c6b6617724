/*
 * Store item types; IAPService.ShowStore opens the store section named exactly like the member.
 */
namespace Goth
{
	public enum IAPType
	{
		Grind,
		Premium,
		Boost,
		BoostHP,
		BoostHoover,
		BoostSeeker,
		Energy,
		InfiniteEnergy,
		Key,
		NoAds,
		Heroes,
		Pack
	}
}
