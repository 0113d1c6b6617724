/*
 * Drives the level select overlay: the currency, stars, energy and wolf pup widgets, the hotel,
 * loot box, store, settings, more apps and character select buttons, and the daily reward dialog.
 * Initialise must run first, since it caches the controller and the services that the other
 * methods use. Refresh and the two Set...State methods choose which widgets show for the zone
 * select and zone levels views. Each Trigger method handles a button. Except for the hotel
 * handler, each does nothing while the controller is transitioning, and otherwise logs a
 * uiInteraction analytics event before handing off to the controller or a service.
 */
using CoreFramework;
using CoreFramework.Json;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Goth
{
    public sealed class LevelSelectUIView : MonoBehaviour
    {
        [SerializeField] private Canvas m_canvas = null;
        [SerializeField] private GameObject m_containerButtons = null;
        [SerializeField] private CurrencyUIItem m_currencyUIPremium = null;
        [SerializeField] private CurrencyUIItem m_currencyUIGrind = null;
        [SerializeField] private StarsUIItem m_starsUI = null;
        [SerializeField] private EnergyUIItem m_energyUI = null;
        [SerializeField] private WolfPupUIItem m_wolfpupUI = null;
        [SerializeField] private GameObject m_objectHotelButton = null;
        [SerializeField] private GameObject m_objectHotelNotification = null;
        [SerializeField] private GameObject m_freeRunBanner = null;
        [SerializeField] private GameObject m_lootBoxButtonNotification = null;
        [SerializeField] private TextMeshProUGUI m_lootBoxNotificationText = null;
        
        [SerializeField] private Animator m_hotelButtonAnimator = null;
        /// <summary>
        /// Animator for the loot box button, driven by ShowLootBoxNotification through its
        /// Notification bool and trigger.
        /// </summary>
        [SerializeField] private Animator m_animatorController = null;
        private LevelSelectController m_levelSelectController = null;
        private IAPService m_iapService = null;
        private LocationService m_locationService = null;
        private GothAudioService m_audioService = null;
        private GothDialogService m_dialogService = null;
        private HotelDataService m_hotelDataService = null;
        private ProgressionService m_progressionService;
        private AnalyticsService m_analyticsService = null;
        private LootBoxService m_lootBoxService = null;
        private LocalisationService m_localisationService = null;
        private TutorialService m_tutorialService = null;

        /// <summary>
        /// The event is reached through the type, so it is static; OnDestroy removes the handler so
        /// the event doesn't keep calling into a destroyed view.
        /// </summary>
        private void Awake()
        {
            PsdkService.OnNewEngagementState += OnNewEngagementState;
        }

        private void OnDestroy()
        {
            PsdkService.OnNewEngagementState -= OnNewEngagementState;
        }
        /// <summary>
        /// Guarded because the event can be raised whenever the view exists, and the energy widget
        /// reference may be unassigned.
        /// </summary>
        private void OnNewEngagementState()
        {
            if(m_energyUI != null)
            {
                m_energyUI.RefreshEnergyAmount();
            }
        }
        /// <summary>
        /// Caches the services from GlobalDirector and sets the widgets to their starting values;
        /// Refresh and the Trigger methods dereference these fields, so this must be called first.
        /// The stars widget uses the progression service passed in, while m_progressionService is
        /// fetched from GlobalDirector.
        /// </summary>
        public void Initialise(LevelSelectController levelSelectController, ProgressionService progressionService, Camera camera)
        {
            m_locationService = GlobalDirector.Service<LocationService>();
            m_canvas.worldCamera = camera;
            m_levelSelectController = levelSelectController;
            m_iapService = GlobalDirector.Service<IAPService>();
            // The as casts give null if the registered audio or dialog service isn't the Goth
            // subclass.
            m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;
            m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;
            m_hotelDataService = GlobalDirector.Service<HotelDataService>();
            m_progressionService = GlobalDirector.Service<ProgressionService>();
            m_analyticsService = GlobalDirector.Service<AnalyticsService>();
            m_lootBoxService = GlobalDirector.Service<LootBoxService>();
            m_localisationService = GlobalDirector.Service<LocalisationService>();
            m_tutorialService = GlobalDirector.Service<TutorialService>();

            m_currencyUIPremium.Initialise(0);
            m_currencyUIGrind.Initialise(0);
            m_starsUI.Initialise(progressionService);
            m_energyUI.Initialise(false);
        }

        /// <summary>
        /// Reads the current state of the hotel data service and the controller each time: the
        /// hotel notification, the free run banner, the wolf pup count for targetZone and the loot
        /// box badge. It can therefore be called repeatedly.
        /// </summary>
        public void Refresh(int targetZone)
        {
            // The hotel button is made visible on each Refresh before its notification state is
            // worked out.
            bool isHotelUnlocked = true;

            SetHotelButtonState(isHotelUnlocked);

            if (isHotelUnlocked)
            {
                bool hasNotification = false;
                // The notification and the button animation appear only while a renovation is
                // running and its remaining time has reached zero or below. For example, 0 seconds
                // left turns both on, and 30 seconds left turns both off.
                if (m_hotelDataService.RenovationInProgress() && m_hotelDataService.GetRenovationTimeRemaining() <= 0f)
                {
                    hasNotification = true;
                    m_hotelButtonAnimator.enabled = true;
                    m_objectHotelNotification.SetActive(hasNotification);
                }
                else
                {
                    m_hotelButtonAnimator.enabled = false;
                    m_objectHotelNotification.SetActive(false);
                }
            }

            // The banner follows the controller's free run availability on every refresh.
            m_freeRunBanner.SetActive(m_levelSelectController.IsFreeRunAvailable());
            m_wolfpupUI.Refresh(targetZone);
            ShowLootBoxNotification(m_levelSelectController.GetLootBoxNotificationType());
        }

        public void SetHotelButtonState(bool state)
        {
            m_objectHotelButton.SetActive(state);
        }

        /// <summary>
        /// Hides the energy, wolf pup and currency widgets and the button container for zone
        /// selection; the stars widget is left as it is.
        /// </summary>
        public void SetZoneSelectState()
        {
            m_energyUI.gameObject.SetActive(false);
            m_wolfpupUI.gameObject.SetActive(false);
            m_currencyUIGrind.gameObject.SetActive(false);
            m_currencyUIPremium.gameObject.SetActive(false);
            m_containerButtons.SetActive(false);
        }

        /// <summary>
        /// Reverses SetZoneSelectState and also hides the stars widget. It then re-reads the loot
        /// box notification type, so the badge matches the controller's current state when the
        /// buttons reappear.
        /// </summary>
        public void SetViewingZoneLevelsState()
        {
            m_starsUI.gameObject.SetActive(false);
            m_energyUI.gameObject.SetActive(true);
            m_wolfpupUI.gameObject.SetActive(true);
            m_currencyUIGrind.gameObject.SetActive(true);
            m_currencyUIPremium.gameObject.SetActive(true);
            m_containerButtons.SetActive(true);
            ShowLootBoxNotification(m_levelSelectController.GetLootBoxNotificationType());
        }

        /// <summary>
        /// Ignored during a transition, so a tap can't start another view change while one is
        /// running.
        /// </summary>
        public void TriggerBack()
        {
            if (!m_levelSelectController.Transitioning)
            {
                m_audioService.Play2DSound("ButtonSelect_Positive");
                m_levelSelectController.TriggerViewZoneSelect();
            }
        }
        /// <summary>
        /// After logging, it delegates to TriggerBack, which checks Transitioning again and plays
        /// the button sound.
        /// </summary>
        public void TriggerZoneSelect()
        {
            if (!m_levelSelectController.Transitioning)
            {
                m_analyticsService.LogParameter("missionID", "NA");
                m_analyticsService.LogParameter("missionName", "hotelOverview");
                m_analyticsService.LogParameter("missionType", "regular");
                m_analyticsService.LogParameter("UIAction", "click");
                string name = "zoneSelect";
                m_analyticsService.LogParameter("UIName", name);
                // string.Format joins the two parts with an underscore, so hotelOverview and
                // zoneSelect give hotelOverview_zoneSelect.
                string uiLocation = string.Format("{0}_{1}", "hotelOverview", name);
                m_analyticsService.LogParameter("UILocation", uiLocation);
                m_analyticsService.LogParameter("UIType", "button");
                m_analyticsService.LogEvent("uiInteraction");

                TriggerBack();
            }
        }
        /// <summary>
        /// Has three outcomes. If neither TutorialChanges nor TutorialHotel1 has been encountered,
        /// the two hotel tutorial encounters are removed, TutorialChanges is recorded and the hotel
        /// is not opened on this tap. Otherwise the hotel opens only if HotelTutorialEncounter has
        /// been encountered or level 7 is completed. If neither holds, only the tutorial progress
        /// check runs.
        /// </summary>
        public void TriggerShowHotel()
        {
            if(!GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialChanges") && !GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel1"))
            {
                GlobalDirector.Service<FirstEncounterService>().RemoveEncounter("HotelTutorialEncounter");
                GlobalDirector.Service<FirstEncounterService>().RemoveEncounter("HotelLevelUnlockTutorial");
                m_tutorialService.CheckHotelTutorialProgress();
                // Recording TutorialChanges makes the condition above false on later taps, so this
                // reset branch is skipped from then on.
                GlobalDirector.Service<FirstEncounterService>().SetEncountered("TutorialChanges", false);
                return;
            }

            if (GlobalDirector.Service<FirstEncounterService>().IsEncountered("HotelTutorialEncounter") || m_progressionService.IsLevelCompleted(7))
            {
                m_tutorialService.CheckHotelTutorialProgress();
                m_levelSelectController.SwitchToHotel();
                m_audioService.Play2DSound("ButtonSelect_Positive");
                m_analyticsService.LogParameter("missionID", "NA");
                m_analyticsService.LogParameter("missionName", "hotelOverview");
                m_analyticsService.LogParameter("missionType", "regular");
                m_analyticsService.LogParameter("UIAction", "click");

                string name = "hotel";
                m_analyticsService.LogParameter("UIName", name);
                // This handler uses the lobby prefix, which gives lobby_hotel rather than the
                // hotelOverview prefix used by most other buttons.
                string uiLocation = string.Format("{0}_{1}", "lobby", name);
                m_analyticsService.LogParameter("UILocation", uiLocation);

                m_analyticsService.LogParameter("UIType", "button");
                m_analyticsService.LogEvent("uiInteraction");
            }
            else
            {
                m_tutorialService.CheckHotelTutorialProgress();
            }
        }
        public void TriggerShowSettings()
        {
            if (!m_levelSelectController.Transitioning)
            {
                m_audioService.Play2DSound("ButtonSelect_Positive");
                m_analyticsService.LogParameter("missionID", "NA");
                m_analyticsService.LogParameter("missionName", "hotelOverview");
                m_analyticsService.LogParameter("missionType", "regular");
                m_analyticsService.LogParameter("UIAction", "click");

                string name = "settings";
                m_analyticsService.LogParameter("UIName", name);
                string uiLocation = string.Format("{0}_{1}", "hotelOverview", name);
                m_analyticsService.LogParameter("UILocation", uiLocation);

                m_analyticsService.LogParameter("UIType", "button");
                m_analyticsService.LogEvent("uiInteraction");
                m_dialogService.PushSettingsDialog();
            }
        }

        /// <summary>
        /// Hides the stars, energy, wolf pup and currency widgets before the controller opens the
        /// loot box store; the button container stays visible. The location logged is
        /// lobbyHotel_lootBox.
        /// </summary>
        public void TriggerShowLootboxes()
        {
            if (!m_levelSelectController.Transitioning)
            {
                m_starsUI.gameObject.SetActive(false);
                m_energyUI.gameObject.SetActive(false);
                m_wolfpupUI.gameObject.SetActive(false);
                m_currencyUIGrind.gameObject.SetActive(false);
                m_currencyUIPremium.gameObject.SetActive(false);
                m_analyticsService.LogParameter("missionID", "NA");
                m_analyticsService.LogParameter("missionName", "hotelOverview");
                m_analyticsService.LogParameter("missionType", "regular");
                m_analyticsService.LogParameter("UIAction", "click");

                string name = "lootBox";
                m_analyticsService.LogParameter("UIName", name);
                string uiLocation = string.Format("{0}_{1}", "lobbyHotel", name);
                m_analyticsService.LogParameter("UILocation", uiLocation);
                m_analyticsService.LogParameter("UIType", "button");
                // rvImpression is 1 when the notification type is anything other than None, for
                // example OnePlus, and 0 when it is None.
                JsonDictionary parameters = new JsonDictionary
                {
                    { "rvImpression",m_levelSelectController.GetLootBoxNotificationType() != LootBoxNotificationType.None ? 1 : 0 }
                };
                m_analyticsService.LogEvent("uiInteraction", parameters);
                m_levelSelectController.TriggerViewLootBoxStore();
                m_audioService.Play2DSound("ButtonSelect_Positive");
            }
        }

        /// <summary>
        /// Logs an extra buttonSource parameter, plays no sound, and opens the IAP store on its
        /// Pack listing.
        /// </summary>
        public void TriggerShowStore()
        {
            if (!m_levelSelectController.Transitioning)
            {

                m_analyticsService.LogParameter("buttonSource", "store");
                m_analyticsService.LogParameter("missionID", "NA");
                m_analyticsService.LogParameter("missionName", "hotelOverview");
                m_analyticsService.LogParameter("missionType", "regular");
                m_analyticsService.LogParameter("UIAction", "click");

                string name = "store";
                m_analyticsService.LogParameter("UIName", name);
                string uiLocation = string.Format("{0}_{1}", "hotelOverview", name);
                m_analyticsService.LogParameter("UILocation", uiLocation);

                m_analyticsService.LogParameter("UIType", "button");
                m_analyticsService.LogEvent("uiInteraction");
                m_iapService.ShowStore(IAPType.Pack);
            }
        }

        /// <summary>
        /// After logging, asks the location service to show its moreApps location.
        /// </summary>
        public void TriggerShowMoreApps()
        {
            if (!m_levelSelectController.Transitioning)
            {
                m_audioService.Play2DSound("ButtonSelect_Positive");
                m_analyticsService.LogParameter("missionID", "NA");
                m_analyticsService.LogParameter("missionName", "hotelOverview");
                m_analyticsService.LogParameter("missionType", "regular");
                m_analyticsService.LogParameter("UIAction", "click");

                string name = "moreApps";
                m_analyticsService.LogParameter("UIName", name);
                string uiLocation = string.Format("{0}_{1}", "hotelOverview", name);
                m_analyticsService.LogParameter("UILocation", uiLocation);

                m_analyticsService.LogParameter("UIType", "button");
                m_analyticsService.LogEvent("uiInteraction");
                m_locationService.TryShowLocation("moreApps");
            }
        }

        /// <summary>
        /// Fetches the analytics service from GlobalDirector rather than using the cached field.
        /// rvImpression appears both as the parameter string NULL and in the event dictionary,
        /// where it is 1 when free run is available and 0 when it isn't.
        /// </summary>
        public void TriggerShowCharacterSelect()
        {
            if (!m_levelSelectController.Transitioning)
            {
                m_audioService.Play2DSound("ButtonSelect_Positive");

                AnalyticsService analyticsService =  GlobalDirector.Service<AnalyticsService>();

                analyticsService.LogParameter("missionID", "NA");
                analyticsService.LogParameter("missionName", "hotelOverview");
                analyticsService.LogParameter("missionType", "regular");
                analyticsService.LogParameter("rvImpression", "NULL");
                analyticsService.LogParameter("UIAction", "click");
            
                string name = "characterSelect";
                analyticsService.LogParameter("UIName", name);
                string uiLocation = string.Format("{0}_{1}", "hotelOverview", name);
                analyticsService.LogParameter("UILocation", uiLocation);
                analyticsService.LogParameter("UIType", "button");
                JsonDictionary parameters = new JsonDictionary
                {
                    { "rvImpression", m_levelSelectController.IsFreeRunAvailable()? 1:0}
                };
                analyticsService.LogEvent("uiInteraction", parameters);
                m_levelSelectController.TriggerViewCharacterSelect(false, PlayerType.None);
            }
        }

        /// <summary>
        /// Pushes a free special offer dialog that lists the daily loot box contents. On either
        /// result, success or not, the daily reward is granted and the current local time is saved
        /// to PlayerPrefs under LastDailyReward. The two branches differ only in the order of those
        /// two steps.
        /// </summary>
        public void ShowDailyReward(LootBoxService lootBoxService, List<LootBoxContentsData> lootBoxContentsDatas)
        {
            SpecialOfferDialog dialog = m_dialogService.PushSpecialOfferDialog(null, false);
            dialog.SetTitle(m_localisationService.GetLocalisedText("Dialog", "DailyRewardTitle"), "lootBox_lootBoxKey");
            dialog.SetPicture(SpecialOfferPicture.TimedLootbox);
            dialog.SetItems(lootBoxContentsDatas);
            dialog.SetCost(SpecialOfferCostType.Free, string.Empty);
            dialog.OnDialogResult +=
                (SpecialOfferDialog _dialog, bool _isSuccess) =>
                {
                    if (_isSuccess)
                    {
                        lootBoxService.RewardDaily();
                        // ToBinary keeps the DateTimeKind, so DateTime.FromBinary on the parsed
                        // long restores the same local time.
                        PlayerPrefs.SetString("LastDailyReward", DateTime.Now.ToBinary().ToString());
                    }
                    else
                    {
                        PlayerPrefs.SetString("LastDailyReward", DateTime.Now.ToBinary().ToString());
                        lootBoxService.RewardDaily();
                    }
                };
        }

        /// <summary>
        /// Maps the notification type to the badge. None clears the Notification bool and trigger,
        /// hides the badge and empties its text. OnePlus and TwoPlus show the badge with the text 1
        /// or 2. Any other value leaves the badge unchanged.
        /// </summary>
        private void ShowLootBoxNotification(LootBoxNotificationType notificationType)
        {
            switch (notificationType)
            {
                case LootBoxNotificationType.None:
                    m_animatorController.SetBool("Notification", false);
                    m_lootBoxButtonNotification.SetActive(false);
                    // Clears any pending Notification trigger, so the animator doesn't fire it
                    // after the badge is hidden.
                    m_animatorController.ResetTrigger("Notification");
                    m_lootBoxNotificationText.text = string.Empty;
                    break;
                case LootBoxNotificationType.OnePlus:
                    m_animatorController.SetBool("Notification", true);
                    m_lootBoxButtonNotification.SetActive(true);
                    m_lootBoxNotificationText.text = "1";
                    break;
                case LootBoxNotificationType.TwoPlus:
                    m_animatorController.SetBool("Notification", true);
                    m_lootBoxButtonNotification.SetActive(true);
                    m_lootBoxNotificationText.text = "2";
                    break;
                default:
                    break;
            }
        }
    }
}
