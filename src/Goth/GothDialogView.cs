using System.Collections;
using CoreFramework;

namespace Goth
{
	/// <summary>
	/// The game's dialogs: the back button reaches a dialog only while it is the top one, and the
	/// subclasses hook into presenting and dismissing.
	/// </summary>
	public class GothDialogView : DialogView
	{
		protected GothAudioService m_audioService;
		protected AnalyticsService m_analyticsService;

		private BackButtonService m_backButtonService;

		protected virtual void Awake()
		{
			m_audioService = (GlobalDirector.Service<DialogService>() as GothDialogService).AudioService;
			m_analyticsService = GlobalDirector.Service<AnalyticsService>();
			m_backButtonService = GlobalDirector.Service<BackButtonService>();
		}

		private void OnEnable()
		{
			m_backButtonService.OnBackButtonPressed += HandleBackButton;
		}

		private void OnDisable()
		{
			m_backButtonService.OnBackButtonPressed -= HandleBackButton;
		}

		protected override IEnumerator Presenting()
		{
			OnPresenting();
			yield return null;
		}

		protected override IEnumerator Dismissing()
		{
			OnDismissing();
			yield return null;
		}

		protected virtual void OnPresenting()
		{
		}

		protected virtual void OnDismissing()
		{
		}

		/// <summary>
		/// By default the back button closes the dialog once it is revealed.
		/// </summary>
		protected virtual void OnBackButtonPressed()
		{
			if (IsRevealed())
			{
				TriggerDismiss();
			}
		}

		public virtual void TriggerDismiss()
		{
			DialogService.DismissDialog(this);
		}

		private void HandleBackButton()
		{
			if (DialogService.IsTopDialog(this))
			{
				OnBackButtonPressed();
			}
		}
	}
}
