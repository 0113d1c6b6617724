using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Shows the player's total number of stars.
	/// </summary>
	public sealed class StarsUIItem : MonoBehaviour
	{
		[SerializeField]
		private TextMeshProUGUI m_textStars = null;

		public void Initialise(ProgressionService progressionService)
		{
			m_textStars.text = progressionService.GetTotalStars().ToString();
		}
	}
}
