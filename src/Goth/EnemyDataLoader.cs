/*
 * An empty sealed class that declares nothing and keeps no data.
 */
namespace Goth
{
	public sealed class EnemyDataLoader
	{
	}
}
