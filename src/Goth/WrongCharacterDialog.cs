/*
 * Shows the wrong-character warning and forwards the player's two choices, back or character
 * select, to subscribers through events. Refresh fills the localised body with the given player's
 * name.
 */
using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
    public sealed class WrongCharacterDialog : GothDialogView
    {
        [SerializeField]
        private TextMeshProUGUI m_bodyText;
        private LocalisationService m_localisationService;

        public delegate void WrongCharacterDelegate(WrongCharacterDialog dialog);
        public event WrongCharacterDelegate OnBack;
        public event WrongCharacterDelegate OnCharacterSelect;

        protected override void Awake()
        {
            base.Awake();
            TMP_FontAsset cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
            if (cyrillicFont != null)
            {
                m_bodyText.font = cyrillicFont;
            }
        }

        public void TriggerBack()
        {
            // Nothing happens if no handler is attached; the dialog does not dismiss itself here.
            if (OnBack != null)
            {
                OnBack(this);
            }
        }

        public void TriggerCharacterSelect()
        {
            if (OnCharacterSelect != null)
            {
                OnCharacterSelect(this);
            }
        }

        public void Refresh(PlayerType playerType)
        {
            // Fetched lazily, so Refresh works even if it is called before anything else has set
            // the service.
            if (m_localisationService == null)
            {
                m_localisationService = GlobalDirector.Service<LocalisationService>();
            }

            string bodyText = m_localisationService.GetLocalisedText("Game", "WrongCharacterBody");

            // Without a Cyrillic font, the enum name is passed to Inject under the key "0". With
            // one, the name comes from the switch of Cyrillic spellings, and any other player type
            // passes an empty string.
            if (GlobalDirector.Service<LanguageService>().GetCyrillicFont() == null)
            {
                bodyText = bodyText.Inject("0", playerType.ToString());
            }
            else
            {
                string playerName = string.Empty;
                switch(playerType)
                {
                    case PlayerType.Hank:
                        playerName = "Хэнк";
                        break;

                    case PlayerType.Wendy:
                        playerName = "Венди";
                        break;

                    case PlayerType.Pedro:
                        playerName = "Педро";
                        break;

                    default:
                        break;
                }
                
                bodyText = bodyText.Inject("0", playerName);
            }
            
            m_bodyText.text = bodyText;
        }
    }
}
