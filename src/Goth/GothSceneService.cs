using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The game's scene switching, registered as the SceneService.
	/// </summary>
	public sealed class GothSceneService : SceneService
	{
	}
}
