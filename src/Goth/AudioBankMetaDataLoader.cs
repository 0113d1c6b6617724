/*
 * An empty sealed class with no members, fields, constructors or methods.
 */
namespace Goth
{
	public sealed class AudioBankMetaDataLoader
	{
	}
}
