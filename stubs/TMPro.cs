// Stand-in for TextMesh Pro (TMPro): text components that hold their text and font, and font
// assets. Nothing is drawn.
using UnityEngine;

namespace TMPro {
    public class TMP_FontAsset : Object { }

    public class TMP_Text : MonoBehaviour {
        public string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
