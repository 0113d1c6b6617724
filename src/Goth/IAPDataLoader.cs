namespace Goth
{
	/// <summary>
	/// The loader that GothGlobalDirector pairs with IAPData; no job reads store data from it.
	/// </summary>
	public sealed class IAPDataLoader
	{
	}
}
