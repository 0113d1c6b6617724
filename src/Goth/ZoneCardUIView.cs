/*
 * Fills one zone card on the zone select screen from its zone number and its unlock and completion
 * flags, and passes clicks on unlocked cards to the controller so it switches to that zone.
 * Initialise sets the title and number, loads the zone icon prefab and the star and wolf pup
 * counts for unlocked cards, and applies the Cyrillic font when one is available.
 */
using System.Collections.Generic;
using System.Text;
using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Controls visual component of a Zone button on the LevelSelect.
	/// </summary>
	public sealed class ZoneCardUIView : MonoBehaviour
	{
		[SerializeField] private TextMeshProUGUI m_textZoneTitle = null;
		[SerializeField] private TextMeshProUGUI m_textZoneNumber = null;
		[SerializeField] private TextMeshProUGUI m_textNumStars = null;
		[SerializeField] private TextMeshProUGUI m_textNumWolfpups = null;
		[SerializeField] private RectTransform m_zoneIconContainer = null;

		/// <summary>
		/// Indexed directly by zone number, so entry 0 is the development zone and entries 1 to 4
		/// match zones 1 to 4. An unlocked card with a zone number outside 0 to 4 throws when it
		/// loads its icon.
		/// </summary>
		public static readonly List<string> k_prefabPathsZoneIcons = new List<string>
		{
			"Prefabs/UI/LevelSelect/ZoneIcons/IconZoneDev",
			"Prefabs/UI/LevelSelect/ZoneIcons/IconZoneLobby",
			"Prefabs/UI/LevelSelect/ZoneIcons/IconZoneDungeon",
			"Prefabs/UI/LevelSelect/ZoneIcons/IconZoneKitchen",
			"Prefabs/UI/LevelSelect/ZoneIcons/IconZoneRooftops",
		};

		/// <summary>
		/// Indexed by zone number minus one, so zone 3 reads index 2, which holds Zone3.
		/// </summary>
		private readonly List<string> k_zoneNameKeys = new List<string>
		{
			"Zone1",
			"Zone2",
			"Zone3",
			"Zone4",
		};

		private const string k_titleZoneZero = "DEVELOPMENT";
		/// <summary>
		/// Fixed totals shown after the counts, so 12 stars gives 12/60 and 2 wolf pups gives 2/3.
		/// </summary>
		private const string k_numStarsSuffix = "/60";
		private const string k_numWolfPupsSuffix = "/3";

		private LevelSelectController m_levelSelectController = null;
		/// <summary>
		/// Reused for both count strings; setting Length to 0 clears it between uses.
		/// </summary>
		private StringBuilder m_stringBuilder = new StringBuilder();

		private int m_zoneNumber; //One indexed (zone 0 is dev).
		private bool m_unlocked;

	    private void Awake()
	    {
	    }

	    public void Initialise(LevelSelectController levelSelectController, ProgressionService progressionService, int zoneNumber, bool unlocked, bool complete)
		{
			LocalisationService localisationService = GlobalDirector.Service<LocalisationService>();
			m_levelSelectController = levelSelectController;
			m_zoneNumber = zoneNumber;
			m_unlocked = unlocked;
	        
			// Title
			if (zoneNumber == 0)
			{
				m_textZoneTitle.text = k_titleZoneZero;
			}
			else if (zoneNumber <= k_zoneNameKeys.Count)
			{
				// Only zones 1 to 4 reach this line; a higher number matches neither branch, and
				// the title keeps the prefab's text.
				m_textZoneTitle.text = localisationService.GetLocalisedText("Game", k_zoneNameKeys[zoneNumber - 1]);
			}

			// Zone Number
			m_textZoneNumber.text = zoneNumber.ToString();

	        //Zone icon
	        if (m_unlocked)
			{
				ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathsZoneIcons[zoneNumber], m_zoneIconContainer);

				// Stars
				if (!complete)
				{
					// Counts are written only for unlocked, incomplete cards, and the development
					// zone shows dashes. Complete or locked cards keep the prefab's text.
					if (zoneNumber == 0)
					{
						m_textNumStars.text = "-";
						m_textNumWolfpups.text = "-";
					}
					else
					{
						int stars;
						int wolfpups;
						progressionService.GetNumCollectionsForZone(zoneNumber, out stars, out wolfpups);

						m_stringBuilder.Length = 0;
						m_stringBuilder.Append(stars.ToString());
						m_stringBuilder.Append(k_numStarsSuffix);
						m_textNumStars.text = m_stringBuilder.ToString();

						m_stringBuilder.Length = 0;
						m_stringBuilder.Append(wolfpups.ToString());
						m_stringBuilder.Append(k_numWolfPupsSuffix);
						m_textNumWolfpups.text = m_stringBuilder.ToString();
					}
				}
			}

			TMP_FontAsset cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
			if (cyrillicFont != null)
			{
				m_textZoneTitle.font = cyrillicFont;
				m_textZoneNumber.font = cyrillicFont;

				// Only the count fields are null-checked, so the title and number fields must be
				// assigned.
				if (m_textNumStars != null)
				{
					m_textNumStars.font = cyrillicFont;
				}

				if (m_textNumWolfpups != null)
				{
					m_textNumWolfpups.font = cyrillicFont;
				}

			}

		}

		public void OnCardClicked()
		{
			// Clicks on locked cards are ignored.
			if (m_unlocked)
			{
				m_levelSelectController.TriggerSwitchToZone(m_zoneNumber);
			}
		}
	}
}
