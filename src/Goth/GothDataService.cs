using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Registered by the global director; the boost picker looks it up but asks nothing of it yet.
	/// </summary>
	public sealed class GothDataService : Service
	{
	}
}
