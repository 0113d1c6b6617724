namespace Goth
{
	/// <summary>
	/// The names are the bank ids of the boosts.
	/// </summary>
	public enum BoostType
	{
		HP,
		Hoover,
		Seeker
	}
}
