/*
 * An empty sealed class that declares no members and holds no data.
 */
namespace Goth
{
	public sealed class DialogSequenceData
	{
	}
}
