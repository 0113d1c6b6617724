using DG.Tweening;

namespace CoreFramework {
    public static class TweenUtils {
        /// <summary>
        /// Kills the tween if there is one, completing it first when asked.
        /// </summary>
        public static void Stop(Tween tween, bool complete = false) {
            if (tween != null) {
                tween.Kill(complete);
            }
        }
    }
}
