using System.Collections.Generic;

namespace Goth
{
	/// <summary>
	/// The game's language keys, built from a device locale's ISO language and region codes.
	/// </summary>
	public static class LocalisationLanguages
	{
		private const string k_english = "English";

		private static readonly Dictionary<string, string> k_languageKeys = new Dictionary<string, string>()
		{
			{"en", k_english},
			{"fr", "French"},
			{"de", "German"},
			{"it", "Italian"},
			{"es", "Spanish"},
			{"pt", "Portuguese"},
			{"ru", "Russian"},
		};

		/// <summary>
		/// Portuguese in Brazil has its own key; a language the game does not have is English.
		/// </summary>
		public static string BuildLanguageKey(string language, string region)
		{
			string key;
			if (!k_languageKeys.TryGetValue(language, out key))
			{
				return k_english;
			}
			return language == "pt" && region == "BR" ? "BrPortuguese" : key;
		}
	}
}
