// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public class TaggedResourceService : Service { }
}
