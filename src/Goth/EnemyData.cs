/*
 * An empty sealed class with no members and no stored state.
 */
namespace Goth
{
	public sealed class EnemyData
	{
	}
}
