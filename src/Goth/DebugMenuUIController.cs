using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level's debug menu: it names the level; the game is paused while it is open.
	/// </summary>
	public sealed class DebugMenuUIController : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI m_textLevelName = null;

		private LevelUIController m_levelUIController;

		public void Initialise(LocalDirector localDirector, LevelUIController levelUIController, string levelName)
		{
			m_levelUIController = levelUIController;
			m_textLevelName.text = levelName;
		}

		public void TriggerShow()
		{
			m_levelUIController.TriggerDebugUI();
		}

		public void TriggerClose()
		{
			m_levelUIController.TriggerGameUI();
		}
	}
}
