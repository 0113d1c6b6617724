namespace CoreFramework {
    /// <summary>
    /// Builds a part of a scene or of the game; registered with a FactoryProvider.
    /// </summary>
    public abstract class Factory {
    }
}
