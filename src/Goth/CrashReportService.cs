using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Registered by the global director; nothing reports crashes through it yet.
	/// </summary>
	public sealed class CrashReportService : Service
	{
	}
}
