using System.Text;

namespace CoreFramework {
    public static class TextUtils {
        /// <summary>
        /// Appends a TextMesh Pro sprite tag: the named sprite of the given sprite asset.
        /// </summary>
        public static void AppendSprite(StringBuilder builder, string spriteAsset, string spriteName) {
            builder.AppendFormat("<sprite=\"{0}\" name=\"{1}\">", spriteAsset, spriteName);
        }
    }
}
