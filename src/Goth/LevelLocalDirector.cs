using CoreFramework;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace Goth
{
	/// <summary>
	/// The level scene's director: it holds the pause, objectives and level time services, and on
	/// Start, once the scene's objects are awake, loads the level's sounds, empties the level account
	/// and makes the level controller for its level and the Corgi level manager's player, handing
	/// them to the level UI.
	/// </summary>
	public sealed class LevelLocalDirector : LocalDirector
	{
		private const string k_audioBank = "Level";
		/// <summary>
		/// What a level collects into "LevelAccount"; each attempt starts with none.
		/// </summary>
		private static readonly string[] k_levelCurrencies = { "Score", "Grind", "ShrunkenHead", "WolfPup" };

		[SerializeField] private LevelUIController m_levelUIController = null;
		[SerializeField] private GothInputManager m_inputManager = null;
		[SerializeField] private int m_levelNumber = 1;
		[SerializeField] private PlayerType m_playerType = PlayerType.Hank;

		private AudioService m_audioService;

		protected override void AddServicesAndFactories()
		{
			m_serviceProvider.RegisterService<PauseService>();
			m_serviceProvider.RegisterService<ObjectivesService>();
			m_serviceProvider.RegisterService<LevelTimeService>();
		}

		private void Start()
		{
			m_audioService = GlobalDirector.Service<AudioService>();
			m_audioService.LoadAudioBank(k_audioBank);

			LevelDataLoader levelDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<LevelData>() as LevelDataLoader;
			LevelData levelData = levelDataLoader.GetItem(m_levelNumber.ToString());
			PlayerController player = Singleton<LevelManager>.Instance.Player.GetComponent<PlayerController>();

			LevelController levelController = new LevelController(this, levelData, player, m_levelUIController);
			BankAccount levelAccount = GlobalDirector.Service<BankService>().GetAccount("LevelAccount");
			foreach (string currency in k_levelCurrencies)
			{
				levelAccount.Withdraw(currency, levelAccount.GetBalance(currency));
			}
			GetService<ObjectivesService>().Initialise(levelData, GetService<LevelTimeService>());

			m_levelUIController.Initialise(this);
			m_levelUIController.InitialiseLate(this, levelController, m_inputManager, levelData, m_playerType);
			levelController.Initialise();
		}

		/// <summary>
		/// The bank is unloaded only if Start loaded it.
		/// </summary>
		protected override void OnDestroy()
		{
			if (m_audioService != null)
			{
				m_audioService.UnloadAudioBank(k_audioBank);
			}

			base.OnDestroy();
		}
	}
}
