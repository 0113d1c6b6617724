namespace Goth
{
	/// <summary>
	/// The PSDK locations where an interstitial may show.
	/// </summary>
	public static class InterstitialLocation
	{
		public const string FAIL = "levelFail";
	}
}
