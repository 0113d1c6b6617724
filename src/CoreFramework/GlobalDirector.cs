using System.Collections;

using CoreFramework.Director;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// The one director of the game, kept across scenes. It registers the global services, waits
    /// until they are ready, updates them every frame and unregisters them when it is destroyed.
    /// </summary>
    public abstract class GlobalDirector : MonoBehaviour {
        static GlobalDirector s_instance;

        protected ServiceProvider m_serviceProvider;
        protected FactoryProvider m_factoryProvider;
        protected FSM<DirectorFSM> m_fsm;

        bool m_disposed;

        /// <summary>
        /// The service registered under T, else null.
        /// </summary>
        public static T Service<T>() where T : Service {
            if (s_instance == null || s_instance.m_serviceProvider == null) {
                return null;
            }
            return s_instance.m_serviceProvider.GetService<T>();
        }

        public static Coroutine ExecuteCoroutine(IEnumerator routine) {
            return s_instance.StartCoroutine(routine);
        }

        public bool IsInitialised {
            get { return m_fsm != null && m_fsm.IsInState(DirectorFSM.State.Initialised); }
        }

        protected virtual void Awake() {
            if (s_instance != null) {
                Debug.LogWarning("A global director already exists; destroying the new one");
                Destroy(gameObject);
                return;
            }

            s_instance = this;
            DontDestroyOnLoad(gameObject);

            m_serviceProvider = new ServiceProvider();
            m_factoryProvider = new FactoryProvider();

            m_fsm = new FSM<DirectorFSM>();
            m_fsm.AddStateBinding(DirectorFSM.State.AddServices, StartAddServicesState, UpdateAddServicesState);
            m_fsm.AddStateBinding(DirectorFSM.State.Initialised, OnStartInitialisedState, null);
            m_fsm.Start(DirectorFSM.State.AddServices);
        }

        protected virtual void Update() {
            if (s_instance != this) {
                return;
            }

            m_serviceProvider.UpdateServices();
            m_fsm.UpdateFSM();
        }

        void OnApplicationPause(bool paused) {
            if (paused && s_instance == this) {
                m_serviceProvider.OnApplicationPause();
            }
        }

        void OnDestroy() {
            Dispose();
        }

        protected abstract void OnStartAddServicesState();

        protected virtual void UpdateAddServicesState() {
            // Do nothing by default, can be overridden
        }

        protected virtual void OnStartInitialisedState() {
            // Do nothing by default, can be overridden
        }

        protected virtual void OnDirectorDispose() {
            // Do nothing by default, can be overridden
        }

        void StartAddServicesState() {
            OnStartAddServicesState();
            m_serviceProvider.CompleteInitialisation();
        }

        void Dispose() {
            if (s_instance != this || m_disposed) {
                return;
            }

            m_disposed = true;
            OnDirectorDispose();
            m_serviceProvider.UnregisterAll();
            s_instance = null;
        }
    }
}
