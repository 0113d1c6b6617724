using System;
using System.Collections.Generic;

namespace CoreFramework {
    /// <summary>
    /// Holds services in registration order, each looked up by the type it was registered under.
    /// </summary>
    public sealed class ServiceProvider {
        Dictionary<Type, Service> m_services = new Dictionary<Type, Service>();
        List<Service> m_orderedServices = new List<Service>();

        public T RegisterService<T>() where T : Service, new() {
            return RegisterService<T>(typeof(T));
        }

        /// <summary>
        /// The service's constructor may already look up the services registered before it.
        /// </summary>
        public T RegisterService<T>(Type lookupType) where T : Service, new() {
            T service = new T();
            m_services.Add(lookupType, service);
            m_orderedServices.Add(service);
            return service;
        }

        public T GetService<T>() where T : Service {
            Service service;
            m_services.TryGetValue(typeof(T), out service);
            return service as T;
        }

        public bool AllServicesReady() {
            foreach (Service service in m_orderedServices) {
                if (!service.IsReady()) {
                    return false;
                }
            }
            return true;
        }

        public void CompleteInitialisation() {
            foreach (Service service in m_orderedServices.ToArray()) {
                service.OnCompleteInitialisation();
            }
        }

        public void UpdateServices() {
            foreach (Service service in m_orderedServices.ToArray()) {
                service.ServiceUpdate();
            }
        }

        public void OnApplicationPause() {
            foreach (Service service in m_orderedServices.ToArray()) {
                service.OnApplicationPause();
            }
        }

        /// <summary>
        /// Unregisters in reverse order; each service can still look up the others while it does.
        /// </summary>
        public void UnregisterAll() {
            for (int i = m_orderedServices.Count - 1; i >= 0; --i) {
                m_orderedServices[i].OnUnregister();
            }
            m_orderedServices.Clear();
            m_services.Clear();
        }
    }
}
