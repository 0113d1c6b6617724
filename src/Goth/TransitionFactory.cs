using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Registered with the global director's factories; nothing builds with it yet.
	/// </summary>
	public sealed class TransitionFactory : Factory
	{
	}
}
