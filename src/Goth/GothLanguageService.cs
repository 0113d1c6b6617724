using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The device's language, with the game's Cyrillic font.
	/// </summary>
	public sealed class GothLanguageService : LanguageService
	{
		public GothLanguageService() : base("Fonts/CyrillicFont")
		{
		}
	}
}
