/*
 * An empty sealed class; it declares no members and holds nothing.
 */
namespace Goth
{
	public sealed class CharacterDataLoader
	{
	}
}
