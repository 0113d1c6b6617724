namespace Goth
{
	/// <summary>
	/// The loader that GothGlobalDirector pairs with IAPData; nothing reads store data through it.
	/// </summary>
	public sealed class IAPDataLoader
	{
	}
}
