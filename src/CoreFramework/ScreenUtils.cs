using UnityEngine;

namespace CoreFramework {
    public static class ScreenUtils {
        const float k_centimetresPerInch = 2.54f;

        public static float PixelsToCentimetres(float pixels) {
            return pixels / Screen.dpi * k_centimetresPerInch;
        }

        /// <summary>
        /// Screen width over height.
        /// </summary>
        public static float AspectRatio() {
            return (float)Screen.width / Screen.height;
        }

        /// <summary>
        /// The smallest orthographic size that shows the whole of an area of this size in world
        /// units on the screen.
        /// </summary>
        public static float GetMinOrthoSize(Vector2 size) {
            return Mathf.Max(size.y, size.x / AspectRatio()) / 2;
        }
    }
}
