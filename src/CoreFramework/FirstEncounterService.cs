/*
 * Keeps the encountered ids in a set and saves through SaveDataService after each change.
 * SetEncountered asks for an immediate save by default, while RemoveEncounter uses a deferred one.
 * The saved data is a dictionary holding one list of ids under the Encountered key. Loading
 * replaces the set, and the default data is an empty set.
 */
using System.Collections.Generic;

using CoreFramework.Json;

namespace CoreFramework {
    /// <summary>
    /// Remembers, across starts, which one-off events (tutorial steps, first visits) the player
    /// has already met.
    /// </summary>
    public class FirstEncounterService : Service, ISavable, ISerializable {
        const bool k_encrypted = true;
        const string k_filePath = "FirstEncounterData.json";
        const string k_keyEncountered = "Encountered";

        HashSet<string> m_encountered = new HashSet<string>();

        public FirstEncounterService() {
            RegisterSavable();
        }

        public bool IsEncountered(string encounterId) {
            return m_encountered.Contains(encounterId);
        }

        public void SetEncountered(string encounterId, bool immediate = true) {
            // The set ignores a duplicate id, but the save still runs.
            m_encountered.Add(encounterId);
            Save(immediate);
        }

        public void RemoveEncounter(string encounterId) {
            m_encountered.Remove(encounterId);
            Save();
        }

        public bool Load() {
            if (!FileSystem.DoesFileExist(k_filePath, FileSystem.Location.Persistent)) {
                return false;
            }
            Deserialize(JsonWrapper.ParseJsonFile(k_filePath, k_encrypted));
            return true;
        }

        public void Save(bool immediate = false) {
            GlobalDirector.Service<SaveDataService>().Save(k_filePath, (Dictionary<string, object>)Serialize(), immediate, k_encrypted);
        }

        public void RegisterSavable() {
            GlobalDirector.Service<SaveDataService>().RegisterSavable(this);
        }

        public void LoadDefaultData() {
            m_encountered.Clear();
        }

        public string GetRelativeFilePath() {
            return k_filePath;
        }

        public object Serialize() {
            // The set is copied into a list of objects for the JSON data, so the order of the ids
            // is not fixed.
            return new JsonDictionary { { k_keyEncountered, new List<object>(m_encountered) } };
        }

        public void Deserialize(object data) {
            // Clearing first means that ids missing from the data are forgotten rather than
            // merged.
            m_encountered.Clear();
            foreach (object encounterId in data.AsDictionary().GetValueOrAssert(k_keyEncountered).AsList()) {
                m_encountered.Add(encounterId.AsString());
            }
        }

        public override void OnUnregister() {
            GlobalDirector.Service<SaveDataService>().UnregisterSavable(this);
        }
    }
}
