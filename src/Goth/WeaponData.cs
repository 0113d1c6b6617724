/*
 * Declares an empty sealed class that holds no fields or methods.
 */
namespace Goth
{
	public sealed class WeaponData
	{
	}
}
