// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public abstract class MetadataLoader<T> { }
}
