using UnityEngine;

namespace Goth.Example {
    /// <summary>
    /// Does Unity's part of the start: runs the frame loop.
    /// </summary>
    public static class Program {
        public static int Main() {
            Engine.Tick(1.0f / 30.0f);
            Debug.Log("Frame loop started; the game's start is not built yet");
            return 0;
        }
    }
}
