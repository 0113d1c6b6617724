/*
 * An empty sealed class that declares no members and holds no state.
 */
namespace Goth
{
	public sealed class AudioBankMetaData
	{
	}
}
