using UnityEngine;

namespace Goth.Example {
    /// <summary>
    /// Does Unity's part of the start: the first scene's object with the GothGlobalDirector, the
    /// frame loop ticked until the director is initialised, and the quit that destroys it. What
    /// the game logs (Unity's console) goes to the standard output.
    /// </summary>
    public static class Program {
        const float k_frame = 1.0f / 30.0f;
        const int k_maxFrames = 300;

        public static int Main() {
            GothGlobalDirector director = new GameObject("GlobalDirector").AddComponent<GothGlobalDirector>();
            for (int frame = 0; frame < k_maxFrames && !director.IsInitialised; ++frame) {
                Engine.Tick(k_frame);
            }

            if (!director.IsInitialised) {
                Debug.LogError("GothGlobalDirector did not reach its initialised state");
                return 1;
            }

            Debug.LogFormat("GothGlobalDirector initialised after {0} frames; save data in {1}", Time.frameCount, Application.persistentDataPath);
            Object.DestroyImmediate(director.gameObject);
            return 0;
        }
    }
}
