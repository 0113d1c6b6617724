using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The object highlight overlay's service, registered by the global director.
	/// </summary>
	public class ObjectHighlightService : Service
	{
	}
}
