using System.Collections.Generic;
using CoreFramework.Json;

namespace Goth
{
	/// <summary>
	/// What a level holds, as the level select and the success ceremony need it: its zone and
	/// whether a wolf pup (the level's unique collectible) is hidden in it.
	/// </summary>
	public sealed class LevelContentData
	{
		private const string k_keyLevel = "Level";
		private const string k_keyZone = "Zone";
		private const string k_keyUniqueCollectible = "UniqueCollectible";

		public int m_levelNumber { get; private set; }
		public int m_zone { get; private set; }
		public bool m_uniqueCollectible { get; private set; }

		public void Deserialize(object data)
		{
			Dictionary<string, object> dictionary = data.AsDictionary();

			m_levelNumber = dictionary.GetValueOrAssert(k_keyLevel).AsInt();
			m_zone = dictionary.GetValueOrAssert(k_keyZone).AsInt();
			m_uniqueCollectible = dictionary.GetValueOrDefault(k_keyUniqueCollectible, false).AsBool();
		}
	}
}
