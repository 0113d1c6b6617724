using System;

using TMPro;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// The device's language, and the font that texts need when it is written in Cyrillic.
    /// </summary>
    public abstract class LanguageService : Service {
        static readonly string[] k_cyrillicLanguages = { "be", "bg", "kk", "mk", "ru", "sr", "uk" };

        readonly string m_cyrillicFontPath;
        readonly string m_language;

        protected LanguageService(string cyrillicFontPath) {
            m_cyrillicFontPath = cyrillicFontPath;
            m_language = PreciseLocale.GetLanguage();
        }

        /// <summary>
        /// The Cyrillic font; null unless the language is written in Cyrillic.
        /// </summary>
        public TMP_FontAsset GetCyrillicFont() {
            if (Array.IndexOf(k_cyrillicLanguages, m_language) < 0) {
                return null;
            }
            return Resources.Load<TMP_FontAsset>(m_cyrillicFontPath);
        }
    }
}
