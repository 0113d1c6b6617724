/*
 * Boots the game's global director. When the add-services state starts, it registers the services,
 * the default metadata loaders and the transition, dialog and store factories. It then polls each
 * update until the provider reports all services ready, and fires the Ready action on the
 * director's state machine. When the initialised state starts, it loads the shared UI audio bank,
 * sets up dialog audio, initialises the PSDK and loads saved data, using the audio and save
 * service references kept from registration. On dispose it unloads that audio bank before the base
 * teardown runs.
 */
using CoreFramework;
using CoreFramework.Director;

using UnityEngine;

namespace Goth
{
    public sealed class GothGlobalDirector : GlobalDirector
    {
        /// <summary>
        /// Kept from registration so the initialised state can load data without a lookup; it is
        /// only set in OnStartAddServicesState, so that must have run first.
        /// </summary>
        private SaveDataService m_saveDataService;
        /// <summary>
        /// Also kept from registration; OnDirectorDispose checks it for null and clears it after
        /// unloading, so a second dispose skips the unload.
        /// </summary>
        private GothAudioService m_audioService;

        protected override void OnStartAddServicesState()
        {
            m_serviceProvider.RegisterService<InputService>();
            m_serviceProvider.RegisterService<BackButtonService>();
            // The form that takes a type registers a game subclass under a framework base type, so
            // code asking for the base type gets the subclass. OnStartInitialisedState depends on
            // this when it casts the DialogService lookup to GothDialogService.
            m_serviceProvider.RegisterService<GothSceneService>(typeof(SceneService));
            m_audioService = m_serviceProvider.RegisterService<GothAudioService>(typeof(AudioService));
            m_serviceProvider.RegisterService<TaskSchedulerService>();
            m_serviceProvider.RegisterService<ClearDataService>();
            m_saveDataService = m_serviceProvider.RegisterService<SaveDataService>();
            m_serviceProvider.RegisterService<GothSettingsService>();
            m_serviceProvider.RegisterService<GothBankService>(typeof(BankService));
            m_serviceProvider.RegisterService<GothEnergyService>(typeof(EnergyService));
            m_serviceProvider.RegisterService<FirstEncounterService>();
            m_serviceProvider.RegisterService<NotificationService>();
            m_serviceProvider.RegisterService<GothPooledObjectsService>(typeof(PooledObjectsService));
            m_serviceProvider.RegisterService<GothTimeService>(typeof(TimeService));
            m_serviceProvider.RegisterService<ProgressionService>();
            m_serviceProvider.RegisterService<GothDialogService>(typeof(DialogService));
            m_serviceProvider.RegisterService<RewardsService>();
            m_serviceProvider.RegisterService<GothLocalisationService>(typeof(LocalisationService));
            m_serviceProvider.RegisterService<TaggedResourceService>();
            m_serviceProvider.RegisterService<GothLanguageService>(typeof(LanguageService));
            m_serviceProvider.RegisterService<CommandProcessingService<TutorialCommandProcessor>>();
            m_serviceProvider.RegisterService<TutorialService>();
            m_serviceProvider.RegisterService<ObjectHighlightService>();
            m_serviceProvider.RegisterService<HotelDataService>();
            m_serviceProvider.RegisterService<LootBoxService>();
            m_serviceProvider.RegisterService<GothDataService>();
            m_serviceProvider.RegisterService<IapHandlerService>();
            m_serviceProvider.RegisterService<SpecialOfferService>();
            m_serviceProvider.RegisterService<NullNotificationService>();
            m_serviceProvider.RegisterService<AdsService>();
            m_serviceProvider.RegisterService<AnalyticsService>();
            m_serviceProvider.RegisterService<CrashReportService>();
            m_serviceProvider.RegisterService<IAPService>();
            m_serviceProvider.RegisterService<LocationService>();
            m_serviceProvider.RegisterService<RateService>();

            // Each SetDefaultLoader call pairs a data type with the loader type the metadata
            // service uses for it by default.
            MetadataService metadataService = m_serviceProvider.RegisterService<MetadataService>();
            metadataService.SetDefaultLoader(typeof(PlayerCharacterData), typeof(CharacterDataLoader));
            metadataService.SetDefaultLoader(typeof(EnemyData), typeof(EnemyDataLoader));
            metadataService.SetDefaultLoader(typeof(WeaponData), typeof(WeaponDataLoader));
            metadataService.SetDefaultLoader(typeof(CollectibleData), typeof(CollectibleDataLoader));
            metadataService.SetDefaultLoader(typeof(LevelData), typeof(LevelDataLoader));
            metadataService.SetDefaultLoader(typeof(ObstacleData), typeof(ObstacleDataLoader));
            metadataService.SetDefaultLoader(typeof(MysteryBoxData), typeof(MysteryBoxDataLoader));
            metadataService.SetDefaultLoader(typeof(ObjectPoolPageData), typeof(ObjectPoolPageDataLoader));
            metadataService.SetDefaultLoader(typeof(BoostData), typeof(BoostDataLoader));
            metadataService.SetDefaultLoader(typeof(LootBoxData), typeof(LootBoxDataLoader));
            metadataService.SetDefaultLoader(typeof(TutorialData), typeof(TutorialDataLoader));
            metadataService.SetDefaultLoader(typeof(DialogSequenceData), typeof(DialogSequenceDataLoader));
            metadataService.SetDefaultLoader(typeof(IAPData), typeof(IAPDataLoader));
            metadataService.SetDefaultLoader(typeof(AudioBankMetaData), typeof(AudioBankMetaDataLoader));
            
            m_factoryProvider.RegisterFactory<TransitionFactory>();
            m_factoryProvider.RegisterFactory<DialogFactory>();
            m_factoryProvider.RegisterFactory<StoreFactory>();

            // Caps rendering at 30 frames per second for the whole application.
            Application.targetFrameRate = 30;
        }

        protected override void UpdateAddServicesState()
        {
            // Polled every update of this state; nothing advances until the provider reports every
            // registered service ready.
            if (m_serviceProvider.AllServicesReady())
            {
                m_fsm.ExecuteAction(DirectorFSM.Action.Ready);
            }
        }

        protected override void OnStartInitialisedState()
        {            
            // Load the audio banks.
            m_audioService.LoadAudioBank("GenericUI");

            // The as-cast yields null if the registered DialogService is not a GothDialogService,
            // and the next call would then throw; the registration above maps DialogService to
            // GothDialogService.
            GothDialogService dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;
            dialogService.InitialiseAudio();
            
            // A failed PSDK initialisation is only logged, and startup still goes on to load save
            // data.
            if (!PsdkService.Instance.Initialise())
            {
                Debug.LogError("GothGlobalDirector : Unable to initialise the PSDK");
            }

            // Load player + settings.
            m_saveDataService.LoadData();            
        }

        protected override void OnDirectorDispose()
        {
            if(m_audioService != null)
            {
                // Unloads the same bank name loaded in OnStartInitialisedState; the base disposal
                // runs only after the bank is released.
                m_audioService.UnloadAudioBank("GenericUI");
                m_audioService = null;
            }

            base.OnDirectorDispose();
        }
    }
}
