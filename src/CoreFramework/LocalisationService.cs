using System.Collections.Generic;

using CoreFramework.Json;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Localised texts by table and key. Each table is a data file of key to text, read the first
    /// time one of its texts is asked for.
    /// </summary>
    public abstract class LocalisationService : Service {
        readonly string m_tablesPath;
        Dictionary<string, Dictionary<string, object>> m_tables = new Dictionary<string, Dictionary<string, object>>();

        protected LocalisationService(string tablesPath) {
            m_tablesPath = tablesPath;
        }

        /// <summary>
        /// The text of the key; the key itself, with a warning, when the table has no such key.
        /// </summary>
        public string GetLocalisedText(string table, string key) {
            object text;
            if (!GetTable(table).TryGetValue(key, out text)) {
                Debug.LogWarningFormat("LocalisationService : no text for {0} in table {1}", key, table);
                return key;
            }
            return text.AsString();
        }

        Dictionary<string, object> GetTable(string table) {
            Dictionary<string, object> texts;
            if (!m_tables.TryGetValue(table, out texts)) {
                TextAsset asset = Resources.Load<TextAsset>(m_tablesPath + table);
                texts = asset != null ? JsonWrapper.ParseJsonFromTextAsset(asset).AsDictionary() : new Dictionary<string, object>();
                m_tables.Add(table, texts);
            }
            return texts;
        }
    }
}
