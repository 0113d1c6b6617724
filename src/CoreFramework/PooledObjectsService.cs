namespace CoreFramework {
    /// <summary>
    /// The global director registers the game's pooled objects service under this type; nothing
    /// takes objects from the pools yet.
    /// </summary>
    public abstract class PooledObjectsService : Service {
    }
}
