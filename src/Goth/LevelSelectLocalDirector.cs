using CoreFramework;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level select scene's start: it holds the scene's factory, builds the HUD, the zone list
	/// and the character select screen from their prefabs and starts the LevelSelectController.
	/// </summary>
	public sealed class LevelSelectLocalDirector : LocalDirector
	{
		private const string k_prefabPathLevelSelectUI = "Prefabs/UI/LevelSelect/LevelSelectUI";
		private const string k_prefabPathZoneSelectUI = "Prefabs/UI/LevelSelect/ZoneSelectUI";
		private const string k_prefabPathCharacterSelectUI = "Prefabs/UI/LevelSelect/CharacterSelectUI";

		[SerializeField] private Camera m_camera = null;

		private LevelSelectController m_levelSelectController;
		private bool m_enteringFromLevel;

		protected override void AddServicesAndFactories()
		{
			m_factoryProvider.RegisterFactory<LevelSelectFactory>();
		}

		/// <summary>
		/// Called once the scene has loaded when it is entered from a level, before Start.
		/// </summary>
		public void SetEnteringFromLevel()
		{
			m_enteringFromLevel = true;
		}

		private void Start()
		{
			LevelSelectUIView levelSelectUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathLevelSelectUI).GetComponentOrAssert<LevelSelectUIView>();
			ZoneSelectUIView zoneSelectUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathZoneSelectUI).GetComponentOrAssert<ZoneSelectUIView>();
			GameObject characterSelectUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathCharacterSelectUI);

			m_levelSelectController = new LevelSelectController(this, levelSelectUI, zoneSelectUI, characterSelectUI, m_camera);
			m_levelSelectController.Initialise(m_enteringFromLevel);
		}
	}
}
