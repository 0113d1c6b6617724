using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The game's texts: one table a file, Metadata/Localisation/&lt;Table&gt;.json, of key to English text.
	/// </summary>
	public sealed class GothLocalisationService : LocalisationService
	{
		public GothLocalisationService() : base("Metadata/Localisation/")
		{
		}
	}
}
