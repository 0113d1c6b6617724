using UnityEngine;

namespace CoreFramework {
    public static class RandomUtils {
        /// <summary>
        /// True with the given probability (0 to 1).
        /// </summary>
        public static bool IsRandomSuccess(float probability) {
            return Random.value < probability;
        }
    }
}
