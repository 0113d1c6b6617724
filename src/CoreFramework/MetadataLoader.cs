using System.Collections.Generic;

using CoreFramework.Json;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Reads a metadata table (a TextAsset under Resources holding a JSON list of items) the first
    /// time one of its items is asked for, and finds the items by their m_id.
    /// </summary>
    public abstract class MetadataLoader<T> where T : IMetaDataSerializable, new() {
        readonly string m_resourcePath;
        List<T> m_items;
        Dictionary<string, T> m_itemsById;

        protected MetadataLoader(string resourcePath) {
            m_resourcePath = resourcePath;
        }

        /// <summary>
        /// The item with the given id; logs an error and answers the default when there is none.
        /// </summary>
        public T GetItem(string id) {
            LoadIfNeeded();
            T item;
            if (!m_itemsById.TryGetValue(id, out item)) {
                Debug.LogErrorFormat("{0} : no item with id {1} in {2}", GetType().Name, id, m_resourcePath);
            }
            return item;
        }

        /// <summary>
        /// Every item, in the order of the table.
        /// </summary>
        public List<T> GetAllItems() {
            LoadIfNeeded();
            return new List<T>(m_items);
        }

        void LoadIfNeeded() {
            if (m_items != null) {
                return;
            }

            m_items = new List<T>();
            m_itemsById = new Dictionary<string, T>();
            TextAsset asset = Resources.Load<TextAsset>(m_resourcePath);
            if (asset == null) {
                Debug.LogErrorFormat("{0} : no metadata at {1}", GetType().Name, m_resourcePath);
                return;
            }

            foreach (object itemData in JsonWrapper.ParseJsonFromTextAsset(asset).AsList()) {
                T item = new T();
                item.Deserialize(itemData);
                m_items.Add(item);
                m_itemsById[item.m_id] = item;
            }
        }
    }
}
