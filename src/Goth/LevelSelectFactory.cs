using System;
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// Builds the level select's zone cards and a level's objective rows from their prefabs.
	/// </summary>
	public sealed class LevelSelectFactory : Factory
	{
		private const string k_prefabPathZoneCard = "Prefabs/UI/LevelSelect/ZoneCard";
		private const string k_prefabPathSubObjective = "Prefabs/UI/LevelSelect/LSSubObjective";

		/// <summary>
		/// One card for each zone from 0 (development) to the last, so that a card's index is its
		/// zone number.
		/// </summary>
		public List<ZoneCardUIView> CreateZoneButtons(LevelSelectController levelSelectController, ProgressionService progressionService, Transform container)
		{
			List<ZoneCardUIView> zoneCards = new List<ZoneCardUIView>();
			for (int zoneNumber = 0; zoneNumber <= levelSelectController.GetNumZones(); ++zoneNumber)
			{
				GameObject cardObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathZoneCard, container);
				ZoneCardUIView zoneCard = cardObject.GetComponentOrAssert<ZoneCardUIView>();
				zoneCard.Initialise(levelSelectController, progressionService, zoneNumber, levelSelectController.IsZoneUnlocked(zoneNumber), levelSelectController.IsZoneComplete(zoneNumber));
				zoneCards.Add(zoneCard);
			}

			return zoneCards;
		}

		/// <summary>
		/// One row for each objective of the level, in the order the level sets them (the end, then
		/// score, heads and time targets); the first rows, as many as the stars the level has
		/// earned, show as complete.
		/// </summary>
		public List<LSSubObjectiveUIView> CreateSubObjectiveRows(ProgressionService progressionService, int levelNumber, Transform container)
		{
			LevelData levelData = GlobalDirector.Service<MetadataService>().GetLoader<LevelData>().GetItem(levelNumber.ToString());
			LocalisationService localisationService = GlobalDirector.Service<LocalisationService>();

			ProgressionData.LevelProgress progress;
			int stars = progressionService.ProgressionData.m_levelData.TryGetValue(levelNumber, out progress) ? progress.m_stars : 0;

			List<LSSubObjectiveUIView> rows = new List<LSSubObjectiveUIView>();
			Action<Type, string, string> addRow = (Type subObjectiveType, string key, string target) =>
			{
				GameObject rowObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathSubObjective, container);
				LSSubObjectiveUIView row = rowObject.GetComponentOrAssert<LSSubObjectiveUIView>();
				row.Refresh(localisationService.GetLocalisedText("Game", key).Inject("0", target), subObjectiveType, rows.Count < stars);
				rows.Add(row);
			};

			addRow(typeof(SubObjectiveEndLevel), "ObjectiveEndLevel", string.Empty);
			if (levelData.m_targetScore > 0)
			{
				addRow(typeof(SubObjectiveScore), "ObjectiveScore", levelData.m_targetScore.ToString());
			}
			if (levelData.m_targetCollect > 0)
			{
				addRow(typeof(SubObjectiveCollect), "ObjectiveCollect", levelData.m_targetCollect.ToString());
			}
			if (levelData.m_targetTime > 0)
			{
				addRow(typeof(SubObjectiveTime), "ObjectiveTime", TimeUtils.GetFormattedTime(levelData.m_targetTime));
			}

			return rows;
		}
	}
}
