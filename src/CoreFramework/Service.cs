namespace CoreFramework {
    /// <summary>
    /// A global or scene-local service. Services are created by a ServiceProvider, initialised once
    /// every service of their director is registered, and updated every frame.
    /// </summary>
    public abstract class Service {
        /// <summary>
        /// The director stays in its add-services state until every service answers true.
        /// </summary>
        public virtual bool IsReady() {
            return true;
        }

        public virtual void OnCompleteInitialisation() {
            // Do nothing by default, can be overridden
        }

        public virtual void ServiceUpdate() {
            // Do nothing by default, can be overridden
        }

        public virtual void OnApplicationPause() {
            // Do nothing by default, can be overridden
        }

        public virtual void OnUnregister() {
            // Do nothing by default, can be overridden
        }
    }
}
