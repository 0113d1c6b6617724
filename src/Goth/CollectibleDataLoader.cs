/*
 * An empty sealed class that declares no members and keeps no state.
 */
namespace Goth
{
	public sealed class CollectibleDataLoader
	{
	}
}
