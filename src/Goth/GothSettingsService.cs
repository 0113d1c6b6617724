using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Registered by the global director; the settings dialog keeps no settings through it yet.
	/// </summary>
	public sealed class GothSettingsService : Service
	{
	}
}
