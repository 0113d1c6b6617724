/*
 * Shows a single tooltip popup described by a plain ToolTip settings object. SetupToolTipDialog
 * builds rich text from the localised title and body, loads the icon from Resources and, if the
 * dialog is already visible, starts an auto-dismiss timer. The dialog dismisses itself on the back
 * button, when another dialog is pushed, when pause is clicked or when the death-screen
 * notification arrives. Only the back-button and timer paths call the dismissed callback.
 * IsVisible turns true when this dialog's own push event fires and false when it starts
 * dismissing.
 */
using System;
using System.Collections;
using System.Text;
using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Goth
{
    public class ToolTip
    {
        public string title = string.Empty;
        public string body;
        /// <summary>
        /// Passed to string.Format with the localised body, so it fills the body text's {0}
        /// placeholder.
        /// </summary>
        public string bodyParm = string.Empty;
        /// <summary>
        /// Resource name under ToolTipSprites/; Resources.Load returns null if no sprite exists
        /// there.
        /// </summary>
        public string iconName = "defaultToolTipIcon";
        public bool autoDismiss = false;
        public float autoDismissDelay = 4f;
        public Action onToolTipDismissed;
    }

    public sealed class ToolTipDialog : DialogView
    {
        [SerializeField]
        private TextMeshProUGUI m_text;

        [SerializeField]
        private Image m_icon;
        
        private readonly string toolTipIconPath = "ToolTipSprites/";

        public bool IsVisible = false;
        
        private LocalisationService m_localisationService;
        private NotificationService m_notificationService;
        private BackButtonService m_backButtonService;

        private StringBuilder m_stringBuilder;

        private Action m_onToolTipDismissed;

        private void Awake()
        {
            m_localisationService = GlobalDirector.Service<LocalisationService>();
            m_notificationService = GlobalDirector.Service<NotificationService>();
            m_backButtonService = GlobalDirector.Service<BackButtonService>();
           
            // Subscribed in Awake; the pushed, pause and death-screen handlers are added in
            // Initialise, and OnDestroy removes the back-button, pause and death-screen handlers.
            m_backButtonService.OnBackButtonPressed += OnBackButtonPressed;
            TMP_FontAsset cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
            if (cyrillicFont != null)
            {
                m_text.font = cyrillicFont;
            }
        }

        public override void Initialise(DialogService dialogService)
        {
            base.Initialise(dialogService);

            DialogService.DialogPushedEvent += OnDialogPushed;
            PauseScreenView.OnPauseClicked += OnPauseClicked;
            m_notificationService.AddObserver(NotificationID.DEATH_SCREEN_SHOWN, OnDeathScreenShown);
        }

        private new void OnDestroy()
        {
            PauseScreenView.OnPauseClicked -= OnPauseClicked;
            m_notificationService.RemoveObserver(NotificationID.DEATH_SCREEN_SHOWN, OnDeathScreenShown);
            m_backButtonService.OnBackButtonPressed -= OnBackButtonPressed;
        }

        protected override IEnumerator Presenting()
        {
            yield return null;
        }

        protected override IEnumerator Dismissing()
        {
            IsVisible = false;
            yield return null;
        }

        private void OnBackButtonPressed()
        {
            DialogService.DismissDialog(this);
            if (m_onToolTipDismissed != null)
            {
                m_onToolTipDismissed();
            }
        }

        /// <summary>
        /// A push of any other dialog dismisses this tooltip, so it does not stay shown beneath the
        /// new dialog; its own push marks it visible.
        /// </summary>
        private void OnDialogPushed(DialogView dialogView)
        {

            if (dialogView != this)
            {
                DialogService.DismissDialog(this);
            }
            else
            {
                IsVisible = true;
            }
        }

        private void OnPauseClicked()
        {
            DialogService.DismissDialog(this);
        }

        private void OnDeathScreenShown(Notification notification)
        {
            DialogService.DismissDialog(this);
        }

        public void SetupToolTipDialog(ToolTip toolTip)
        {
            m_stringBuilder = new StringBuilder();
            
            m_onToolTipDismissed = toolTip.onToolTipDismissed;

            // Only a non-empty title adds the bold, size-60, left-aligned header line.
            if (toolTip.title != string.Empty)
            {
                m_stringBuilder.Append("<b><size=\"60\"><align=\"left\">" + m_localisationService.GetLocalisedText("Dialog", toolTip.title) + "</align></size></b>");
                m_stringBuilder.Append("\n");
            }

            m_stringBuilder.Append("<align=\"left\">" + string.Format(m_localisationService.GetLocalisedText("Dialog", toolTip.body), toolTip.bodyParm) + "</align>");

            m_stringBuilder.Append("\n\n");

            m_text.text = m_stringBuilder.ToString();
            m_icon.sprite = Resources.Load<Sprite>(toolTipIconPath + toolTip.iconName);

            // IsVisible must already be true, meaning this dialog's push event fired before setup;
            // a tooltip set up before being pushed is never auto-dismissed, even with autoDismiss
            // set.
            if (IsVisible && toolTip.autoDismiss)
            {
                StartCoroutine(AutoDismiss(toolTip.onToolTipDismissed, toolTip.autoDismissDelay));
            }
        }

        /// <summary>
        /// Uses the callback captured at setup time, so a later setup replaces m_onToolTipDismissed
        /// without changing what a running timer calls.
        /// </summary>
        private IEnumerator AutoDismiss(Action onToolTipDismissed, float delay)
        {
            yield return new WaitForSeconds(delay);

            DialogService.DismissDialog(this);
            if (onToolTipDismissed != null)
            {
                onToolTipDismissed();
            }
        }
    }
}
