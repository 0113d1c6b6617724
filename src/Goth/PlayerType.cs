/*
 * Lists the player characters by name, with None as the default value 0.
 */
namespace Goth
{
	public enum PlayerType
	{
		None,
		Hank,
		Wendy,
		Pedro
	}
}
