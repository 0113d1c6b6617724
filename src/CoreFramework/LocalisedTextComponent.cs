using TMPro;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Fills the text on its object with the localised text of m_textKey from its table.
    /// </summary>
    public class LocalisedTextComponent : MonoBehaviour {
        public string m_textKey;

        [SerializeField] private string m_table = "Game";

        private void Start() {
            Refresh();
        }

        public void Refresh() {
            GetComponent<TMP_Text>().text = GlobalDirector.Service<LocalisationService>().GetLocalisedText(m_table, m_textKey);
        }
    }
}
