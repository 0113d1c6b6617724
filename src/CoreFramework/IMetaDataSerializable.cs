namespace CoreFramework {
    /// <summary>
    /// Data read from a metadata table: each item deserializes itself and is found by its id.
    /// </summary>
    public interface IMetaDataSerializable : ISerializable {
        string m_id { get; }
    }
}
