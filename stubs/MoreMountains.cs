// Stand-in for the Corgi Engine (MoreMountains.CorgiEngine, MoreMountains.Tools), a platformer
// engine: only what the project's code in the build calls. There is no physics or movement.
using UnityEngine;

namespace MoreMountains.Tools {
    /// <summary>The object of type T in the scene, made on first use when there is none.</summary>
    public class Singleton<T> : MonoBehaviour where T : Component {
        static T s_instance;

        public static T Instance {
            get {
                if (s_instance == null) {
                    s_instance = Object.FindObjectOfType<T>();
                    if (s_instance == null) {
                        s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return s_instance;
            }
        }

        protected virtual void Awake() {
            if (s_instance == null) {
                s_instance = this as T;
            }
        }
    }

    public class MMStateMachine<T> {
        public T CurrentState { get; set; }
    }
}

namespace MoreMountains.CorgiEngine {
    using MoreMountains.Tools;

    public class CharacterStates {
        public enum CharacterConditions { Normal, Dead, Respawn }
    }

    public class Health : MonoBehaviour {
        public float CurrentHealth = 1.0f;
    }

    public class Character : MonoBehaviour {
        public Health _health;
        public MMStateMachine<CharacterStates.CharacterConditions> ConditionState = new MMStateMachine<CharacterStates.CharacterConditions>();
    }

    public class LevelManager : Singleton<LevelManager> {
        public Character Player { get; set; }
    }

    public class InputManager : Singleton<InputManager> { }
}
