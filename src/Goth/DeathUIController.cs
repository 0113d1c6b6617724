/*
 * Shows the death panel after a delay. Show restarts a single coroutine that waits, rebuilds the
 * one hint view from the prefab, sets the revive cost and opens the panel, then plays the death
 * sound and posts DEATH_SCREEN_SHOWN. Hide cancels any pending show and closes the panel.
 * Initialise must run first, because the coroutine uses the services it stores.
 */
using System.Collections;
using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The screen shown a moment after the player dies: one of the level's objectives as a hint,
	/// and the Premium cost of a revive.
	/// </summary>
	public sealed class DeathUIController : MonoBehaviour
	{
		[SerializeField] private GameObject m_panel = null;
		[SerializeField] private Transform m_hintContainer = null;
		[SerializeField] private GameObject m_prefabHint = null;
		[SerializeField] private TextMeshProUGUI m_textReviveCost = null;

		private NotificationService m_notificationService;
		private GothAudioService m_audioService;

		public void Initialise(LocalDirector localDirector)
		{
			m_notificationService = GlobalDirector.Service<NotificationService>();
			m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;
			m_panel.SetActive(false);
		}

		public void Show(float delay, ISubObjective hint, int reviveCost)
		{
			// Cancels a pending show, so a second call gives one panel with the latest arguments.
			StopAllCoroutines();
			StartCoroutine(ShowAfterDelay(delay, hint, reviveCost));
		}

		public void Hide()
		{
			// Without this, a show still waiting on its delay would reopen the panel after Hide.
			StopAllCoroutines();
			m_panel.SetActive(false);
		}

		private IEnumerator ShowAfterDelay(float delay, ISubObjective hint, int reviveCost)
		{
			yield return new WaitForSeconds(delay);

			// Clearing first keeps exactly one hint in the container.
			m_hintContainer.gameObject.ClearChildren();
			GameObject hintObject = Instantiate(m_prefabHint, m_hintContainer);
			hintObject.GetComponentOrAssert<SubObjectivePanelView>().Initialise(hint);
			m_textReviveCost.text = reviveCost.ToString();
			m_panel.SetActive(true);

			m_audioService.Play2DSound("PlayerDeath");
			m_notificationService.PostNotification(NotificationID.DEATH_SCREEN_SHOWN, this);
		}
	}
}
