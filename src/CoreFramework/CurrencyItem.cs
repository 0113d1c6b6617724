/*
 * Holds one currency's balance and its cap, and writes them to or reads them from a JSON
 * dictionary under the keys Value and MaxValue.
 */
using System.Collections.Generic;

using CoreFramework.Json;

namespace CoreFramework {
    /// <summary>
    /// One currency of a bank account: its balance and the most it refills to.
    /// </summary>
    public sealed class CurrencyItem : ISerializable {
        const string k_keyValue = "Value";
        const string k_keyMaxValue = "MaxValue";

        public int m_value;
        public int m_maxValue = int.MaxValue;

        public object Serialize() {
            return new JsonDictionary {
                { k_keyValue, m_value },
                { k_keyMaxValue, m_maxValue }
            };
        }

        public void Deserialize(object data) {
            Dictionary<string, object> item = data.AsDictionary();
            m_value = item.GetValueOrAssert(k_keyValue).AsInt();
            // Unlike Value, MaxValue may be missing from the data; it then falls back to
            // int.MaxValue, the value a new item starts with.
            m_maxValue = item.GetValueOrDefault(k_keyMaxValue, int.MaxValue).AsInt();
        }
    }
}
