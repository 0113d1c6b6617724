using UnityEngine;

namespace CoreFramework {
    public static class ResourceUtils {
        /// <summary>
        /// Instantiates the prefab at the Resources path under the parent; logs an error and
        /// answers null when there is no such prefab.
        /// </summary>
        public static GameObject LoadAndInstantiateGameObject(string path, Transform parent = null) {
            GameObject prefab = Resources.Load<GameObject>(path);
            if (prefab == null) {
                Debug.LogErrorFormat("ResourceUtils : no prefab at {0}", path);
                return null;
            }
            return Object.Instantiate(prefab, parent);
        }
    }
}
