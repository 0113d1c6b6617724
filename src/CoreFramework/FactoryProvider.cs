/*
 * Keeps one factory instance per type, created by RegisterFactory. Registering the same type twice
 * throws from Dictionary.Add.
 */
using System;
using System.Collections.Generic;

namespace CoreFramework {
    public sealed class FactoryProvider {
        Dictionary<Type, Factory> m_factories = new Dictionary<Type, Factory>();

        public T RegisterFactory<T>() where T : Factory, new() {
            T factory = new T();
            m_factories.Add(typeof(T), factory);
            return factory;
        }

        public T GetFactory<T>() where T : Factory {
            Factory factory;
            // The lookup uses the exact type, so asking for a base type finds nothing and returns
            // null.
            m_factories.TryGetValue(typeof(T), out factory);
            return factory as T;
        }
    }
}
