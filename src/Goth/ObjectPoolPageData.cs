/*
 * Declares an empty sealed class with no base type, fields or methods.
 */
namespace Goth
{
	public sealed class ObjectPoolPageData
	{
	}
}
