/*
 * An empty sealed class with no fields, properties or methods at all.
 */
namespace Goth
{
	public sealed class CollectibleData
	{
	}
}
