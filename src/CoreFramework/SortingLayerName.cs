namespace CoreFramework {
    /// <summary>
    /// The project's sorting layers, by name.
    /// </summary>
    public enum SortingLayerName {
        UI
    }
}
