using System.Collections.Generic;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// A hotel tutorial: its encounter id, the index the hotel scene enters it with, the level to
	/// complete before it starts (0 for none) and the commands it runs.
	/// </summary>
	public sealed class TutorialData : IMetaDataSerializable
	{
		private const string k_keyId = "Id";
		private const string k_keyHotelTutorial = "HotelTutorial";
		private const string k_keyRequiredLevel = "RequiredLevel";
		private const string k_keyCommands = "Commands";

		public string m_id { get; private set; }
		public int m_hotelTutorial { get; private set; }
		public int m_requiredLevel { get; private set; }
		public List<Command> m_commands { get; private set; }

		/// <summary>
		/// Tutorials are only read from data; writing one logs an error and returns null.
		/// </summary>
		public object Serialize()
		{
			Debug.LogError("Tutorial data should not be serialised");
			return null;
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> dataDictionary = data.AsDictionary();

			m_id = dataDictionary.GetValueOrAssert(k_keyId).AsString();
			m_hotelTutorial = dataDictionary.GetValueOrAssert(k_keyHotelTutorial).AsInt();
			m_requiredLevel = dataDictionary.GetValueOrDefault(k_keyRequiredLevel, 0).AsInt();

			m_commands = new List<Command>();
			foreach (object commandData in dataDictionary.GetValueOrAssert(k_keyCommands).AsList())
			{
				Command command = new Command();
				command.Deserialize(commandData);
				m_commands.Add(command);
			}
		}
	}
}
