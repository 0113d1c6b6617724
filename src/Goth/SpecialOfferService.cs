using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Registered by the global director; special offers are pushed as dialogs without it.
	/// </summary>
	public sealed class SpecialOfferService : Service
	{
	}
}
