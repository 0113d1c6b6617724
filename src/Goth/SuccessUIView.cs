/*
 * Runs the level success ceremony's screen. Refresh has to come first, because it stores the
 * controller and the audio service that every later Trigger method uses. It also fills the level,
 * time, heads and grind texts, sets the score text to "0", and hides the badge, the buttons and
 * the panel. TriggerHighlight and TriggerReveal then bring the panel in. The Land methods only
 * play sounds, while TriggerShowScore, TriggerAnimateStars and TriggerAnimateButtons fill in the
 * results. The view raises no events of its own: retry and quit go straight to the controller.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level success ceremony: a highlight closes on the player, the panel is revealed with
	/// the level's results, and the animation's events (relayed by SuccessAnimationCallbacks)
	/// count the score up, award the stars and bring in the retry and quit buttons.
	/// </summary>
	public sealed class SuccessUIView : MonoBehaviour
	{
		private const float k_highlightDuration = 1.0f;
		private const float k_highlightStartScale = 20.0f;
		private const float k_scoreCountDuration = 1.0f;

		[SerializeField] private Animator m_animator = null;
		[SerializeField] private Transform m_highlight = null;
		[SerializeField] private GameObject m_panel = null;
		[SerializeField] private SuccessUIStarsView m_starsView = null;
		[SerializeField] private TextMeshProUGUI m_textLevel = null;
		[SerializeField] private TextMeshProUGUI m_textScore = null;
		[SerializeField] private TextMeshProUGUI m_textTime = null;
		[SerializeField] private TextMeshProUGUI m_textHeads = null;
		[SerializeField] private TextMeshProUGUI m_textGrind = null;
		[SerializeField] private GameObject m_objectHighScoreBadge = null;
		[SerializeField] private GameObject m_objectWolfpup = null;
		[SerializeField] private GameObject m_objectWolfpupCollected = null;
		[SerializeField] private GameObject m_objectButtons = null;

		private SuccessUIController m_controller;
		private GothAudioService m_audioService;
		/// <summary>
		/// Shared by the highlight scale and the score count-up. Each trigger stops the previous
		/// tween before it replaces it, so at most one of them runs.
		/// </summary>
		private Tween m_tween;

		private void OnDestroy()
		{
			// Stops whichever of the two tweens was started last, so it does not go on updating
			// this view after it is destroyed.
			TweenUtils.Stop(m_tween);
		}

		/// <summary>
		/// The stars that the ceremony shows.
		/// </summary>
		public int NumStars
		{
			// Comes from the stars view, which Refresh fills from the level's objectives.
			get { return m_starsView.NumStars; }
		}

		public void Refresh(SuccessUIController controller, List<ISubObjective> objectives, int levelNumber)
		{
			m_controller = controller;
			// The as cast gives null when the registered audio service is another AudioService
			// type, and every sound call below uses this field.
			m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;

			m_textLevel.text = levelNumber.ToString();
			// Starts at "0" because TriggerShowScore counts up from there.
			m_textScore.text = "0";
			m_textTime.text = TimeUtils.GetFormattedTime(controller.m_levelTime);
			m_textHeads.text = controller.m_shrunkenHeads.ToString();
			m_textGrind.text = controller.m_grindCollected.ToString();

			// Stays hidden until the score count ends, when TriggerShowScore shows it if
			// m_highscore is set.
			m_objectHighScoreBadge.SetActive(false);
			m_objectWolfpup.SetActive(controller.m_wolfpupInLevel);
			m_objectWolfpupCollected.SetActive(controller.m_wolfpupCollected);
			// The buttons wait for TriggerAnimateButtons, and the panel waits for TriggerReveal.
			m_objectButtons.SetActive(false);
			m_panel.SetActive(false);

			m_starsView.Refresh(objectives);
		}

		/// <summary>
		/// Shrinks the highlight onto the focus target, then calls onComplete.
		/// </summary>
		public void TriggerHighlight(Func<Vector2> getFocusTarget, Action onComplete)
		{
			m_highlight.position = getFocusTarget();
			// Starting at 20 times its size, the highlight is scaled down to 1 over one second, so
			// it closes in on the target point.
			m_highlight.localScale = Vector3.one * k_highlightStartScale;

			TweenUtils.Stop(m_tween);
			m_tween = m_highlight.DOScale(1.0f, k_highlightDuration).OnComplete(() => onComplete());
		}

		public void TriggerReveal()
		{
			m_panel.SetActive(true);
			m_animator.SetTrigger("Reveal");
		}

		public void TriggerMainCeremony()
		{
			m_animator.SetTrigger("MainCeremony");
			m_audioService.Play2DSound("LevelSuccess");
		}

		public void TriggerPanelLand()
		{
			m_audioService.Play2DSound("CeremonyLand");
		}

		public void TriggerStarsLand()
		{
			m_audioService.Play2DSound("CeremonyLand");
		}

		public void TriggerHighScoreBadgeLand()
		{
			m_audioService.Play2DSound("CeremonyHighScore");
		}

		public void TriggerScoreIconLand()
		{
			m_audioService.Play2DSound("CeremonyLand");
		}

		public void TriggerTimeLand()
		{
			m_audioService.Play2DSound("CeremonyLand");
		}

		public void TriggerHeadsIconLand()
		{
			m_audioService.Play2DSound("CeremonyLand");
		}

		public void TriggerWolfpupIconLand()
		{
			m_audioService.Play2DSound("CeremonyLand");
		}

		/// <summary>
		/// Counts the score up from 0; the high score badge shows at the end when it is one.
		/// </summary>
		public void TriggerShowScore()
		{
			// The tween reads and writes this local value, and each step rounds it for display.
			// For example, a value of 124.6 shows as "125", and the count stops exactly at
			// m_controller.m_score.
			float shownScore = 0.0f;
			TweenUtils.Stop(m_tween);
			m_tween = DOTween.To(() => shownScore, value =>
			{
				shownScore = value;
				m_textScore.text = Mathf.RoundToInt(value).ToString();
			}, m_controller.m_score, k_scoreCountDuration).OnComplete(() =>
			{
				// The badge appears only once the count has reached the final score.
				m_objectHighScoreBadge.SetActive(m_controller.m_highscore);
			});
		}

		public void TriggerAnimateStars()
		{
			// Hands the stars view a callback that sets the animator's StarsAwarded trigger, and
			// the stars view decides when to call it.
			m_starsView.Trigger(() => m_animator.SetTrigger("StarsAwarded"));
		}

		public void TriggerAnimateButtons()
		{
			m_objectButtons.SetActive(true);
		}

		public void TriggerRetry()
		{
			m_audioService.Play2DSound("ButtonSelect_Positive");
			// The view only plays the sound; the controller handles the retry itself.
			m_controller.TriggerLevelRetry();
		}

		public void TriggerQuit()
		{
			m_audioService.Play2DSound("ButtonSelect_Negative");
			m_controller.TriggerLevelQuit();
		}
	}
}
