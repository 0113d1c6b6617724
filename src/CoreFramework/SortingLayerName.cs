// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public enum SortingLayerName { UI }
}
