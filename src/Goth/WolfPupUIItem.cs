using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level select's wolf pup count for the zone being viewed, for example "2/3".
	/// </summary>
	public sealed class WolfPupUIItem : MonoBehaviour
	{
		private const string k_numWolfPupsFormat = "{0}/3";

		[SerializeField] private TextMeshProUGUI m_textNumWolfPups = null;

		public void Refresh(int zoneNumber)
		{
			int stars;
			int wolfpups;
			GlobalDirector.Service<ProgressionService>().GetNumCollectionsForZone(zoneNumber, out stars, out wolfpups);
			m_textNumWolfPups.text = string.Format(k_numWolfPupsFormat, wolfpups);
		}
	}
}
