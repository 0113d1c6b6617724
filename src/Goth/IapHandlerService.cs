using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Registered by the global director; no purchase reaches it, as the game sells nothing yet.
	/// </summary>
	public sealed class IapHandlerService : Service
	{
	}
}
