using System.Collections.Generic;

using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// A scene's director: it holds the scene-local services and factories, and updates and disposes
    /// the scene's entities.
    /// </summary>
    public abstract class LocalDirector : MonoBehaviour {
        protected ServiceProvider m_serviceProvider = new ServiceProvider();
        protected FactoryProvider m_factoryProvider = new FactoryProvider();

        List<Entity> m_entities = new List<Entity>();

        public T GetService<T>() where T : Service {
            return m_serviceProvider.GetService<T>();
        }

        public T GetFactory<T>() where T : Factory {
            return m_factoryProvider.GetFactory<T>();
        }

        public void RegisterEntity(Entity entity) {
            m_entities.Add(entity);
        }

        /// <summary>
        /// Registers the scene's services and factories, then completes the services' initialisation.
        /// </summary>
        protected virtual void Awake() {
            AddServicesAndFactories();
            m_serviceProvider.CompleteInitialisation();
        }

        protected virtual void AddServicesAndFactories() {
            // Do nothing by default, can be overridden
        }

        protected virtual void Update() {
            m_serviceProvider.UpdateServices();

            foreach (Entity entity in m_entities.ToArray()) {
                entity.EntityUpdate();
            }
        }

        protected virtual void OnDestroy() {
            foreach (Entity entity in m_entities.ToArray()) {
                entity.OnEntityDispose();
            }
            m_entities.Clear();

            m_serviceProvider.UnregisterAll();
        }
    }
}
