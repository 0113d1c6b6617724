/*
 * Holds one command read from a JSON-style dictionary: Type is required, while Value and
 * Parameters are optional and keep their defaults (null and an empty dictionary) when absent.
 * Commands are only read; Serialize just logs an error and returns null.
 */
using System.Collections.Generic;

using CoreFramework.Json;
using UnityEngine;

namespace CoreFramework {
    public sealed class Command : ISerializable {
        public const string k_type = "Type";
        public const string k_value = "Value";
        public const string k_parameters = "Parameters";

        public string m_type = string.Empty;
        public object m_value;
        public Dictionary<string, object> m_parameters = new Dictionary<string, object>();

        public Command() { }

        public Command(string type) {
            m_type = type;
        }

        public object Serialize() {
            Debug.LogError("Commands should not be serialised");
            return null;
        }

        public void Deserialize(object data) {
            Dictionary<string, object> dataDictionary = data.AsDictionary();

            // The type is read unconditionally, unlike the two optional keys below.
            m_type = dataDictionary.GetValueOrAssert(k_type).AsString();

            if (dataDictionary.ContainsKey(k_value)) {
                m_value = dataDictionary.GetValue(k_value);
            }

            if (dataDictionary.ContainsKey(k_parameters)) {
                m_parameters = dataDictionary.GetValue(k_parameters).AsDictionary();
            }
        }
    }
}
