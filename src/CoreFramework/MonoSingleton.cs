// shell: to be written
using UnityEngine;

namespace CoreFramework {
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T> { }
}
