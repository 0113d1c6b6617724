/*
 * Announces a newly unlocked zone with a title, body text and zone picture, runs an optional
 * confirm action, and dismisses with a positive sound; the back button also confirms. m_pushed
 * follows presenting and dismissing, so callers can ask IsPushed.
 */
using System;
using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Goth
{
    public sealed class ZoneUnlockDialog : GothDialogView
    {
        [SerializeField]
        private TextMeshProUGUI m_textTitle;

        [SerializeField]
        private TextMeshProUGUI m_textBody;

        [SerializeField]
        private Image m_zoneImage;

        [SerializeField]
        private Sprite[] m_zoneSprites;

        [SerializeField]
        private Sprite m_defaultZoneSprite;

        private Action m_confirmAction;

        private bool m_pushed;
        
        protected override void Awake()
        {
            base.Awake();
            TMP_FontAsset cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
            if (cyrillicFont != null)
            {
                m_textTitle.font = cyrillicFont;
                m_textBody.font = cyrillicFont;
            }
        }

        protected override void OnPresenting()
        {
            m_pushed = true;
        }

        protected override void OnDismissing()
        {
            m_pushed = false;
        }

        public void Refresh(string titleMessage, string bodyMessage, int zoneNumber, Action confirmAction = null)
        {
            m_textTitle.text = titleMessage;
            m_textBody.text = bodyMessage;

            m_confirmAction = confirmAction;
            // Zones past the end of the sprite array fall back to the default sprite: with four
            // sprites, zone 3 uses the last one and zone 4 the default.
            if(zoneNumber < m_zoneSprites.Length)
            {
                m_zoneImage.sprite = m_zoneSprites[zoneNumber];
            }
            else
            {
                m_zoneImage.sprite = m_defaultZoneSprite;
            }
        }

        public bool IsPushed()
        {
            return m_pushed;
        }

        public void Confirm()
        {
            // Cleared after running, so a second Confirm while the dialog is dismissing does not
            // repeat the action.
            m_confirmAction.SafeInvoke();
            m_confirmAction = null;
            TriggerDismiss();
        }
        
        public override void TriggerDismiss()
        {
            base.TriggerDismiss();
            m_audioService.Play2DSound("ButtonSelect_Positive");
        }

        protected override void OnBackButtonPressed()
        {
            // Back counts as confirm, running the stored action rather than cancelling.
            if (IsRevealed())
            {
                Confirm();
            }
        }
    }
}
