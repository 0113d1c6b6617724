namespace CoreFramework {
    /// <summary>
    /// Registered by the global director; the game looks up no tagged resources through it yet.
    /// </summary>
    public class TaggedResourceService : Service {
    }
}
