/*
 * An empty sealed class; it has no members, fields or methods.
 */
namespace Goth
{
	public sealed class DialogSequenceDataLoader
	{
	}
}
