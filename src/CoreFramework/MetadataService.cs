using System;
using System.Collections.Generic;

namespace CoreFramework {
    /// <summary>
    /// Knows which loader reads each metadata type; a loader is created the first time it is
    /// asked for and kept.
    /// </summary>
    public class MetadataService : Service {
        Dictionary<Type, Type> m_loaderTypes = new Dictionary<Type, Type>();
        Dictionary<Type, object> m_loaders = new Dictionary<Type, object>();

        public void SetDefaultLoader(Type dataType, Type loaderType) {
            m_loaderTypes[dataType] = loaderType;
            m_loaders.Remove(dataType);
        }

        /// <summary>
        /// The loader of T, else null when none was set for it.
        /// </summary>
        public MetadataLoader<T> GetLoader<T>() where T : IMetaDataSerializable, new() {
            object loader;
            if (!m_loaders.TryGetValue(typeof(T), out loader)) {
                Type loaderType;
                if (!m_loaderTypes.TryGetValue(typeof(T), out loaderType)) {
                    return null;
                }
                loader = Activator.CreateInstance(loaderType);
                m_loaders.Add(typeof(T), loader);
            }
            return loader as MetadataLoader<T>;
        }
    }
}
