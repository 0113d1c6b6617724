using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The game's pooled objects, registered as the PooledObjectsService.
	/// </summary>
	public sealed class GothPooledObjectsService : PooledObjectsService
	{
	}
}
