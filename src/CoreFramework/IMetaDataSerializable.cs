// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public interface IMetaDataSerializable : ISerializable { }
}
