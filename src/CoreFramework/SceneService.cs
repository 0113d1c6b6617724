using System;
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

namespace CoreFramework {
    /// <summary>
    /// Switches scenes one at a time: Loading while a scene loads, Idle once it has loaded and
    /// its callback has run.
    /// </summary>
    public abstract class SceneService : Service {
        public enum State {
            Idle,
            Loading
        }

        public State CurrentState { get; private set; }

        /// <summary>
        /// Ignored, with a warning, while another scene is loading.
        /// </summary>
        public void SwitchToScene(string sceneName, Action onLoaded = null) {
            if (CurrentState != State.Idle) {
                Debug.LogWarningFormat("SceneService : {0} asked for while a scene is loading", sceneName);
                return;
            }
            CurrentState = State.Loading;
            GlobalDirector.ExecuteCoroutine(LoadScene(sceneName, onLoaded));
        }

        IEnumerator LoadScene(string sceneName, Action onLoaded) {
            yield return SceneManager.LoadSceneAsync(sceneName);
            onLoaded.SafeInvoke();
            CurrentState = State.Idle;
        }
    }
}
