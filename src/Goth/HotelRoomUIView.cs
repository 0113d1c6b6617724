/*
 * Drives the on-screen controls for one hotel room's renovation. These are four start-renovation
 * buttons (paint plus left, middle and right decor), a decor purchase confirmation panel with its
 * cost, and a progress panel with a countdown and a rush-or-finish button. Awake only adjusts
 * fonts; Initialise must run before any button handler, because it fetches the audio,
 * localisation, analytics and back-button services and stores the scene controller. Refresh
 * chooses the idle or in-progress layout from whether renovation data exists, and UpdateUI then
 * fills the progress panel from the timer state. The button handlers set analytics parameters, log
 * a uiInteraction event, play a sound and hand the action to HotelSceneController, which owns the
 * renovation itself.
 */
using UnityEngine;

namespace Goth
{
    public sealed class HotelRoomUIView : MonoBehaviour
    {
        /// <summary>
        /// The four start-renovation objects are almost always switched as a group; only Refresh's
        /// idle branch and TutorialRevealRenovationButton show them selectively.
        /// </summary>
        [SerializeField] private GameObject m_objectStartRenovationPaint;
        [SerializeField] private GameObject m_objectStartRenovationDecorLeft;
        [SerializeField] private GameObject m_objectStartRenovationDecorMiddle;
        [SerializeField] private GameObject m_objectStartRenovationDecorRight;
        /// <summary>
        /// Shown by Refresh only when a renovation is active, and by SetRushRenovationActive(true);
        /// every other path leaves it hidden or untouched.
        /// </summary>
        [SerializeField] private GameObject m_renovationProgressObject;
        [SerializeField] private TMPro.TextMeshProUGUI m_textRenovationTime;
        /// <summary>
        /// UpdateUI keeps this object and the incomplete one below mutually exclusive: exactly one
        /// is active after each call.
        /// </summary>
        [SerializeField] private GameObject m_renovationCompleteObject;
        [SerializeField] private GameObject m_renovationIncompleteObject;
        [SerializeField] private TMPro.TextMeshProUGUI m_textRenovationButton;
        /// <summary>
        /// Refresh hides this panel on every call, so a pending decor preview does not survive a
        /// data refresh.
        /// </summary>
        [SerializeField] private GameObject m_decorPurchaseConfirmationObject;
        [SerializeField] private TMPro.TextMeshProUGUI m_textDecorCost;
        [SerializeField] private GameObject m_objectRushRenovation;
        /// <summary>
        /// These service references stay null until Initialise runs, so the handlers below cannot
        /// be used before it.
        /// </summary>
        private GothAudioService m_audioService;
        private CoreFramework.LocalisationService m_localisationService;
        private HotelSceneController m_hotelController;
        private AnalyticsService m_analyticsService;

        /// <summary>
        /// -1 means no room has been refreshed yet; GetMissionName then reports "hotelRenovation"
        /// instead of a room-specific name.
        /// </summary>
        private int m_roomNumber = -1;
        [SerializeField] private GameObject m_progressBarObject;
        [SerializeField] private ProgressBarManager m_progressBarManager;
        private BackButtonService m_backButtonService;

        private void Awake()
        {
            // Awake runs before Initialise, so the language service is fetched locally rather than
            // stored.
            var languageService = CoreFramework.GlobalDirector.Service<CoreFramework.LanguageService>();

            TMPro.TMP_FontAsset cyrillicFont = languageService.GetCyrillicFont();
            // The prefab's fonts are kept unless a Cyrillic font is returned, and only these three
            // text fields are switched.
            if (cyrillicFont != null)
            {
                m_textRenovationTime.font = cyrillicFont;
                m_textRenovationButton.font = cyrillicFont;
                m_textDecorCost.font = cyrillicFont;
            }
        }

        /// <summary>
        /// Stores the controller and services used by every handler and subscribes to the back
        /// button; OnDestroy removes the subscription through the same stored service.
        /// </summary>
        public void Initialise(HotelSceneController hotelController)
        {
            // The `as` cast yields null when the registered audio service is not a
            // GothAudioService, so the later Play2DSound calls need that concrete type to be
            // registered.
            m_audioService = CoreFramework.GlobalDirector.Service<CoreFramework.AudioService>() as GothAudioService;
            m_localisationService = CoreFramework.GlobalDirector.Service<CoreFramework.LocalisationService>();
            m_hotelController = hotelController;
            m_analyticsService = CoreFramework.GlobalDirector.Service<AnalyticsService>();
            m_backButtonService = CoreFramework.GlobalDirector.Service<BackButtonService>();
            m_backButtonService.OnBackButtonPressed += OnBackButtonPressed;
        }

        /// <summary>
        /// A null renovationData selects the idle layout; any non-null value selects the
        /// in-progress layout. The room number is stored first so that analytics logged afterwards
        /// use this room's mission name.
        /// </summary>
        public void Refresh(HotelRoomData roomData, HotelRenovationData renovationData)
        {
            m_decorPurchaseConfirmationObject.SetActive(false);
            m_roomNumber = roomData.m_roomNumber;

            if (renovationData == null)
            {
                // idle / no renovation
                m_objectStartRenovationPaint.SetActive(PaintData.IsStartingPaintIndex(roomData.m_backgroundID));
                m_objectStartRenovationDecorLeft.SetActive(DecorData.IsStartingDecorIndex(roomData.m_decorLeft));
                m_objectStartRenovationDecorMiddle.SetActive(DecorData.IsStartingDecorIndex(roomData.m_decorMiddle));
                m_objectStartRenovationDecorRight.SetActive(DecorData.IsStartingDecorIndex(roomData.m_decorRight));
                // The progress bar stays hidden until the "TutorialHotel5" encounter has been
                // recorded. The idle branch then uses the static bar update, and the active branch
                // uses the dynamic one.
                if(!CoreFramework.GlobalDirector.Service<CoreFramework.FirstEncounterService>().IsEncountered("TutorialHotel5"))
                {
                    m_progressBarObject.SetActive(false);
                }
                else
                {
                    m_progressBarObject.SetActive(true);
                    m_progressBarManager.UpdateStaticProgressBar(roomData);
                }

                m_renovationProgressObject.SetActive(false);
            }
            else
            {
                // active renovation scenario
                if(!CoreFramework.GlobalDirector.Service<CoreFramework.FirstEncounterService>().IsEncountered("TutorialHotel5"))
                {
                    m_progressBarObject.SetActive(false);
                }
                else
                {
                    m_progressBarObject.SetActive(true);
                    // In the active branch the dynamic progress bar update is used instead of the
                    // static one.
                    m_progressBarManager.UpdateDynamicProgressBar(roomData);
                }

                    m_renovationProgressObject.SetActive(false);
                    // While a renovation runs, no start button is offered in any slot. The
                    // progress panel ends up shown, and UpdateUI sets its text.
                    m_objectStartRenovationPaint.SetActive(false);
                    m_objectStartRenovationDecorLeft.SetActive(false);
                    m_objectStartRenovationDecorMiddle.SetActive(false);
                    m_objectStartRenovationDecorRight.SetActive(false);
                    m_renovationProgressObject.SetActive(true);
            }
        }

        /// <summary>
        /// Replaces the start buttons with the confirmation panel and shows the cost as a plain
        /// integer; for example, 250 displays as "250".
        /// </summary>
        public void SetPreviewDecorUIState(int grindCost)
        {
            m_objectStartRenovationPaint.SetActive(false);
            m_objectStartRenovationDecorLeft.SetActive(false);
            m_objectStartRenovationDecorMiddle.SetActive(false);
            m_objectStartRenovationDecorRight.SetActive(false);
            m_decorPurchaseConfirmationObject.SetActive(true);
            m_textDecorCost.text = grindCost.ToString();
        }

        /// <summary>
        /// Every logging handler sets its parameters one by one and calls LogEvent last. Here
        /// UILocation becomes "hotel_renovatePaint" and the mission name comes from the stored room
        /// number.
        /// </summary>
        public void TriggerRenovatePaint()
        {
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", GetMissionName());
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "renovatePaint";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "hotel", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction");
            m_audioService.Play2DSound("ButtonSelect_Positive");
            // The progress bar is hidden before control passes to the controller, which starts the
            // paint renovation.
            m_progressBarObject.SetActive(false);
            m_hotelController.TriggerRenovation(HotelSceneController.RenovationTarget.Paint);
        }

        /// <summary>
        /// timeRemaining is read only when inProgress is true; otherwise the countdown text is
        /// cleared.
        /// </summary>
        public void UpdateUI(bool inProgress, float timeRemaining = 0f)
        {
            m_renovationCompleteObject.SetActive(!inProgress);
            m_renovationIncompleteObject.SetActive(inProgress);

            if (inProgress)
            {
                // While in progress the shared button is labelled with the "ButtonRushRenovation"
                // key. Once done it switches to "ButtonFinishRenovation", and
                // TriggerFinishRenovation handles both cases.
                m_textRenovationTime.text = TimeUtils.GetFormattedTime(timeRemaining);
                m_textRenovationButton.text = m_localisationService.GetLocalisedText("Game", "ButtonRushRenovation");
            }
            else
            {
                m_textRenovationTime.text = string.Empty;
                m_textRenovationButton.text = m_localisationService.GetLocalisedText("Game", "ButtonFinishRenovation");
            }
        }

        /// <summary>
        /// Same flow as the paint handler for the left decor slot, logged as "hotel_renovateLeft".
        /// </summary>
        public void TriggerRenovateDecorLeft()
        {
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", GetMissionName());
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "renovateLeft";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "hotel", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction");
            m_audioService.Play2DSound("ButtonSelect_Positive");
            m_progressBarObject.SetActive(false);
            m_hotelController.TriggerRenovation(HotelSceneController.RenovationTarget.DecorLeft);
        }

        /// <summary>
        /// The middle slot is logged with the UI name "renovateCenter", giving
        /// "hotel_renovateCenter", although the target passed on is DecorMiddle.
        /// </summary>
        public void TriggerRenovateDecorMiddle()
        {
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", GetMissionName());
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "renovateCenter";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "hotel", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction");
            m_audioService.Play2DSound("ButtonSelect_Positive");
            m_progressBarObject.SetActive(false);
            m_hotelController.TriggerRenovation(HotelSceneController.RenovationTarget.DecorMiddle);
        }

        /// <summary>
        /// Same flow for the right decor slot, logged as "hotel_renovateRight".
        /// </summary>
        public void TriggerRenovateDecorRight()
        {
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", GetMissionName());
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "renovateRight";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "hotel", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction");
            m_audioService.Play2DSound("ButtonSelect_Positive");
            m_progressBarObject.SetActive(false);
            m_hotelController.TriggerRenovation(HotelSceneController.RenovationTarget.DecorRight);
        }

        /// <summary>
        /// True only when ads are ready and the RushBuild ad type is not regenerating;
        /// TriggerFinishRenovation records this as rvImpression 1 or 0.
        /// </summary>
        private bool IsRushRvReady()
        {
            var adService = CoreFramework.GlobalDirector.Service<AdsService>();
            return adService.AreAdsReady() && !adService.IsAdTypeRegenerating(AdsService.AdType.RushBuild);
        }

        /// <summary>
        /// One button serves both rush and finish. The branch depends on HotelDataService's
        /// remaining time, not on the local UI state, and FinishRenovation is called in both cases
        /// so the controller decides what happens.
        /// </summary>
        public void TriggerFinishRenovation()
        {
            // Any remaining time above zero counts as a rush. That click is logged under
            // "popupRushDecoration_rush" with the extra rvImpression field, while zero or less
            // logs "hotel_renovateComplete".
            if(CoreFramework.GlobalDirector.Service<HotelDataService>().GetRenovationTimeRemaining()>0)
            {
                m_analyticsService.LogParameter("missionID", "NA");
                m_analyticsService.LogParameter("missionName", GetMissionName());
                m_analyticsService.LogParameter("missionType", "regular");
                m_analyticsService.LogParameter("UIAction", "click");
                string uiName = "rush";
                m_analyticsService.LogParameter("UIName", uiName);
                string uiLocation = string.Format("{0}_{1}", "popupRushDecoration", uiName);
                m_analyticsService.LogParameter("UILocation", uiLocation);
                m_analyticsService.LogParameter("UIType", "button");
                // Only the rush path passes this extra dictionary to LogEvent; the completion path
                // logs the event without it.
                CoreFramework.Json.JsonDictionary data = new CoreFramework.Json.JsonDictionary();
                data.Add("rvImpression", IsRushRvReady() ? 1 : 0);
                m_analyticsService.LogEvent("uiInteraction", data);
            }
            else
            {
                m_analyticsService.LogParameter("missionID", "NA");
                m_analyticsService.LogParameter("missionName", GetMissionName());
                m_analyticsService.LogParameter("missionType", "regular");
                m_analyticsService.LogParameter("UIAction", "click");
                string uiName = "renovateComplete";
                m_analyticsService.LogParameter("UIName", uiName);
                string uiLocation = string.Format("{0}_{1}", "hotel", uiName);
                m_analyticsService.LogParameter("UILocation", uiLocation);
                m_analyticsService.LogParameter("UIType", "button");
                m_analyticsService.LogEvent("uiInteraction");
            }
            m_audioService.Play2DSound("ButtonSelect_Positive");
            m_hotelController.FinishRenovation();
        }

        /// <summary>
        /// Logged under the catalogue location "decorationCatalogue_decorationConfirm"; the
        /// controller performs the actual purchase.
        /// </summary>
        public void TriggerConfirmPurchaseDecor()
        {
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", GetMissionName());
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "decorationConfirm";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "decorationCatalogue", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction");
            m_audioService.Play2DSound("ButtonSelect_Positive");
            m_hotelController.TriggerConfirmPurchaseDecor();
        }

        /// <summary>
        /// Mirrors the confirm handler, but plays the negative sound and logs
        /// "decorationCatalogue_decorationCancel".
        /// </summary>
        public void TriggerCancelPurchaseDecor()
        {
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", GetMissionName());
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "decorationCancel";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "decorationCatalogue", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction");
            m_audioService.Play2DSound("ButtonSelect_Negative");
            m_hotelController.TriggerCancelPurchaseDecor();
        }

        /// <summary>
        /// Each of the four buttons is inverted on its own rather than the group being set to one
        /// value. For example, paint shown and left hidden become paint hidden and left shown.
        /// </summary>
        public void TriggerToggleRenovation()
        {
            // The sound follows the paint button's state before the flip: positive when it was
            // visible and is being hidden, negative when it is being shown.
            bool deactivate = m_objectStartRenovationPaint.activeSelf;
            m_objectStartRenovationPaint.SetActive(!m_objectStartRenovationPaint.activeSelf);
            m_objectStartRenovationDecorLeft.SetActive(!m_objectStartRenovationDecorLeft.activeSelf);
            m_objectStartRenovationDecorMiddle.SetActive(!m_objectStartRenovationDecorMiddle.activeSelf);
            m_objectStartRenovationDecorRight.SetActive(!m_objectStartRenovationDecorRight.activeSelf);
            m_audioService.Play2DSound(deactivate ? "ButtonSelect_Positive" : "ButtonSelect_Negative");
        }
        /// <summary>
        /// Activates this view's own GameObject, hides every panel and then shows only the
        /// requested slot's start button. A target not matched below leaves all buttons hidden.
        /// </summary>
        public void TutorialRevealRenovationButton(HotelSceneController.RenovationTarget renovationTarget)
        {
            gameObject.SetActive(true);
            m_objectStartRenovationPaint.SetActive(false);
            m_objectStartRenovationDecorLeft.SetActive(false);
            m_objectStartRenovationDecorMiddle.SetActive(false);
            m_objectStartRenovationDecorRight.SetActive(false);
            m_decorPurchaseConfirmationObject.SetActive(false);
            m_renovationCompleteObject.SetActive(false);
            m_renovationProgressObject.SetActive(false);

            switch (renovationTarget)
            {
                case HotelSceneController.RenovationTarget.DecorLeft:
                    m_objectStartRenovationDecorLeft.SetActive(true);
                    break;
                case HotelSceneController.RenovationTarget.DecorMiddle:
                    m_objectStartRenovationDecorMiddle.SetActive(true);
                    break;
                case HotelSceneController.RenovationTarget.DecorRight:
                    m_objectStartRenovationDecorRight.SetActive(true);
                    break;
                case HotelSceneController.RenovationTarget.Paint:
                    m_objectStartRenovationPaint.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// true shows both the progress panel and the rush object. false hides only the rush object
        /// and leaves the progress panel as it was. The start buttons and the confirmation panel
        /// are hidden either way.
        /// </summary>
        public void SetRushRenovationActive(bool state)
        {
            if(state)
            {
                m_renovationProgressObject.SetActive(true);
            }
            m_objectRushRenovation.SetActive(state);
            m_objectStartRenovationPaint.SetActive(false);
            m_objectStartRenovationDecorLeft.SetActive(false);
            m_objectStartRenovationDecorMiddle.SetActive(false);
            m_objectStartRenovationDecorRight.SetActive(false);
            m_decorPurchaseConfirmationObject.SetActive(false);
        }

        /// <summary>
        /// Uses activeInHierarchy, so this returns false whenever this view or a parent is
        /// inactive, even if the panel's own flag is set.
        /// </summary>
        public bool IsPurchaseDecorUiActive()
        {
            return m_decorPurchaseConfirmationObject.activeInHierarchy;
        }

        private string GetMissionName()
        {
            // For example, room 3 gives "hotelRoom3", and the unset value -1 gives
            // "hotelRenovation".
            return m_roomNumber != -1 ? "hotelRoom" + m_roomNumber.ToString() : "hotelRenovation";
        }

        private void OnDestroy()
        {
            // Unsubscribing here stops the back-button service from calling into a destroyed view.
            m_backButtonService.OnBackButtonPressed -= OnBackButtonPressed;
        }

        private void OnBackButtonPressed()
        {
            // Back presses are ignored while this view's GameObject is inactive.
            if(!gameObject.activeSelf)
            {
                return;
            }
        }
    }
}
