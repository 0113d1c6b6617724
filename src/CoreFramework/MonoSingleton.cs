using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// A behaviour with a single instance: the one already in the scene, or else one created on its
    /// own object. The instance is kept across scene loads.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> {
        private static T s_instance;

        public static T Instance {
            get {
                if (s_instance == null) {
                    s_instance = FindObjectOfType<T>();
                    if (s_instance == null) {
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    DontDestroyOnLoad(s_instance.gameObject);
                }
                return s_instance;
            }
        }
    }
}
