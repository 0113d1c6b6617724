using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Goth
{
	/// <summary>
	/// One tile of the special offer grid: icon, description and, for loot box contents, the
	/// rarity panel and label.
	/// </summary>
	public sealed class SpecialOfferUiElement : MonoBehaviour
	{
		public Image image;
		public TMP_Text description;
		public Image panel;
		public TMP_Text rarity;
	}
}
