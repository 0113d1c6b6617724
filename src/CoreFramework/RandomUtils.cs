// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public static class RandomUtils { }
}
