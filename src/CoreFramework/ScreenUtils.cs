using UnityEngine;

namespace CoreFramework {
    public static class ScreenUtils {
        const float k_centimetresPerInch = 2.54f;

        public static float PixelsToCentimerers(float pixels) {
            return pixels / Screen.dpi * k_centimetresPerInch;
        }
    }
}
