namespace CoreFramework {
    /// <summary>
    /// A scene object without a GameObject of its own, updated and disposed by its LocalDirector.
    /// </summary>
    public abstract class Entity {
        protected LocalDirector m_localDirector;

        protected Entity(LocalDirector localDirector) {
            m_localDirector = localDirector;
            m_localDirector.RegisterEntity(this);
        }

        public virtual void EntityUpdate() {
            // Do nothing by default, can be overridden
        }

        public virtual void OnEntityDispose() {
            // Do nothing by default, can be overridden
        }
    }
}
