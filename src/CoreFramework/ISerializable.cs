/*
 * Round trip between an object and plain data, used by MetadataLoader's Deserialize.
 */
namespace CoreFramework {
    public interface ISerializable {
        object Serialize();

        void Deserialize(object data);
    }
}
