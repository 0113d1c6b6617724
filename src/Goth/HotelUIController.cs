/*
 * Builds and switches the hotel scene's screen-space UI. Initialise gathers the global services
 * and finds the scene object named "Hotel" for its HotelView. It then creates each sub-view from
 * its resource path and initialises it, hiding several of them straight away. The state and
 * trigger methods show and hide the buttons and these views for the main, room-focus, lobby,
 * decor, paint and intro states, and forward data to the room view and catalogs. They use the
 * views Initialise creates, so Initialise must run first. Each of the two vignettes keeps one
 * DOTween sequence, so that a new fade replaces any running one.
 */
using CoreFramework;
using DG.Tweening;
using UnityEngine;

namespace Goth
{
	public sealed class HotelUIController : MonoBehaviour
	{
		public const string k_prefabPathRoomUI = "Prefabs/UI/Hotel/HotelRoomUI";
		public const string k_prefabPathDecorCatalogUI = "Prefabs/UI/Hotel/RoomDecorCatalogUI";
		public const string k_prefabPathPaintCatalogUI = "Prefabs/UI/Hotel/RoomPaintCatalogUI";
		public const string k_prefabPathBuyFloorUI = "Prefabs/UI/Hotel/BuyNewFloorUI";
		public const string k_prefabPathRoomVignette = "Prefabs/Hotel/RoomVignette";
		public const string k_prefabPathRushDialog = "Prefabs/Dialogs/RushRenovationDialog";
		public const string k_prefabPathItemHighlight = "Prefabs/UI/Hotel/RoomItemSelectionCanvas";
		public const string k_prefabPathRenovationProgress = "Prefabs/UI/Hotel/RenovationProgressUI";
		private const string k_prefabPathDebugUI = "Prefabs/UI/Hotel/HotelDebugMenu";

		[SerializeField]
		private GameObject m_objectMainCanvas;
		[SerializeField]
		private GameObject m_buttonHome;
		[SerializeField]
		private GameObject m_buttonZoomOut;
		[SerializeField]
		private GameObject m_buttonToggleRenovations;
		[SerializeField]
		private GameObject m_buttonSettings;

		[SerializeField]
		private GameObject m_objectCurrenciesContainer;
		[SerializeField]
		private CurrencyUIItem m_currencyUIGrind;
		[SerializeField]
		private CurrencyUIItem m_currencyUIPremium;
		[SerializeField]
		private StarsUIItem m_starsUI;

		/// <summary>
		/// Hotel-wide vignette faded by TriggerHotelVignetteFade; it is separate from the per-room
		/// vignette object that Initialise creates.
		/// </summary>
		[SerializeField]
		private CanvasGroup m_canvasGroupHotelVignette;

		// Reference(s).
		private HotelSceneController m_sceneController;
		private HotelDataService m_hotelDataService;
		private GothDialogService m_dialogService;
		private FirstEncounterService m_encounterService;
		private AnalyticsService m_analyticsService;
		private HotelRoomUIView m_roomUIView;
		public RoomDecorCatalogView m_decorCatalogView;
		private RoomPaintCatalogView m_paintCatalogView;
		private GameObject m_roomVignetteObject;
		private CanvasGroup m_roomVignetteCanvasGroup;
		private RushRenovationDialog m_dialogRushRenovation;
		private RoomItemSelectionView m_roomItemSelectionView;
		private RoomRenovationProgressView m_renovationProgressView;
		/// <summary>
		/// Kept between calls so that a new fade can stop the one still running; it is replaced by
		/// a fresh sequence once it is no longer active.
		/// </summary>
		private Sequence m_sequenceRoomVignette;
		private Sequence m_sequenceHotelVignette;
		private HotelView m_hotelView;
		public BuyFloorUIView m_buyFloorView;

		public StarsUIItem StarsUI
		{
			get
			{
				return m_starsUI;
			}
		}

		public RoomRenovationProgressView RoomRenovationProgressView
		{
			get
			{
				return m_renovationProgressView;
			}
		}

		/// <summary>
		/// Zoom-out and toggle start hidden. Only SetRoomFocusUIState and SetLobbyFocusUIState turn
		/// zoom-out back on, and only SetRoomFocusUIState can show the toggle.
		/// </summary>
		private void Awake()
		{
			m_buttonZoomOut.SetActive(false);
			m_buttonToggleRenovations.SetActive(false);
		}

		public void Initialise(LocalDirector localDirector, HotelSceneController sceneController, int unlockableFloorIndex)
		{
			m_sceneController = sceneController;
			m_analyticsService = GlobalDirector.Service<AnalyticsService>();
			m_hotelDataService = GlobalDirector.Service<HotelDataService>();
			// The registered dialog service must be a GothDialogService; otherwise the cast yields
			// null and the rush dialog setup below throws on DialogContainer.
			m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;

			var progressionService = GlobalDirector.Service<ProgressionService>();
			m_encounterService = GlobalDirector.Service<FirstEncounterService>();

			// GameObject.Find returns null when no active object has exactly this name, and
			// GetComponent then throws.
			m_hotelView = GameObject.Find("Hotel").GetComponent<HotelView>();

			// Room state rendering.
			var prefabRoomUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathRoomUI);
			m_roomUIView = prefabRoomUI.GetComponentOrAssert<HotelRoomUIView>();
			m_roomUIView.Initialise(sceneController);
			prefabRoomUI.SetActive(false);

			// Room decor catalog rendering.
			var prefabDecorCatalogUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDecorCatalogUI);
			m_decorCatalogView = prefabDecorCatalogUI.GetComponentOrAssert<RoomDecorCatalogView>();
			m_decorCatalogView.Initialise(localDirector, sceneController);
			prefabDecorCatalogUI.SetActive(false);

			// Room paint catalog rendering.
			var prefabPaintCatalogUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathPaintCatalogUI);
			m_paintCatalogView = prefabPaintCatalogUI.GetComponentOrAssert<RoomPaintCatalogView>();
			m_paintCatalogView.Initialise(localDirector, sceneController);
			prefabPaintCatalogUI.SetActive(false);

			// Buy floor rendering.
			var prefabBuyFloorUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathBuyFloorUI);
			m_buyFloorView = prefabBuyFloorUI.GetComponentOrAssert<BuyFloorUIView>();
			m_buyFloorView.Initialise(sceneController);
			// The buy-floor view is placed one floor offset past the given index: index 0 gives 1
			// × k_floorOffset and index 2 gives 3 × k_floorOffset. RefreshBuyFloorUI uses the same
			// formula.
			var unlockableFloorPosition = (unlockableFloorIndex + 1) * HotelFactory.k_floorOffset;
			m_buyFloorView.Refresh(unlockableFloorPosition);

			// Room vignette.
			m_roomVignetteObject = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathRoomVignette);
			m_roomVignetteCanvasGroup = m_roomVignetteObject.GetComponentOrAssert<CanvasGroup>();
			m_roomVignetteObject.SetActive(false);

			// Rush renovation dialog.
			var prefabDialogRushRenovation = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathRushDialog, m_dialogService.DialogContainer);
			m_dialogRushRenovation = prefabDialogRushRenovation.GetComponentOrAssert<RushRenovationDialog>();
			m_dialogRushRenovation.Initialise(m_dialogService);
			prefabDialogRushRenovation.SetActive(false);

			// Room item selection highlighting.
			var prefabRoomItemSelectionView = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathItemHighlight);
			// Left active, unlike the catalogs; its highlight is cleared through Reset in the exit
			// and tutorial-clear methods.
			m_roomItemSelectionView = prefabRoomItemSelectionView.GetComponentOrAssert<RoomItemSelectionView>();

			// Renovation live progress.
			var prefabRoomRenovationProgressView = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathRenovationProgress);
			m_renovationProgressView = prefabRoomRenovationProgressView.GetComponentOrAssert<RoomRenovationProgressView>();
			m_renovationProgressView.Initialise(m_hotelDataService, m_hotelView, m_sceneController);

			// Debug construction.
			var prefabDebugUI = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDebugUI);
			var debugUI = prefabDebugUI.GetComponentOrAssert<HotelDebugMenu>();
			debugUI.Initialise(localDirector, this);

			// Hotel stats UI
			m_currencyUIGrind.Initialise(0);
			m_currencyUIPremium.Initialise(0);
			m_starsUI.Initialise(progressionService);
		}

		public bool IsPurchaseDecorUiActive()
		{
			// The null check lets this return false before Initialise has created the room view.
			return m_roomUIView != null && m_roomUIView.IsPurchaseDecorUiActive();
		}

		/// <summary>
		/// Overview state: currencies, home, settings and buy-floor are shown, and the room-level
		/// controls and room overlay are hidden.
		/// </summary>
		public void SetMainHotelUIState()
		{
			m_objectCurrenciesContainer.SetActive(true);
			m_objectMainCanvas.SetActive(true);

			m_buttonZoomOut.SetActive(false);
			m_buttonToggleRenovations.SetActive(false);
			m_roomUIView.gameObject.SetActive(false);
			m_buyFloorView.gameObject.SetActive(true);

			m_buttonHome.SetActive(true);
			m_buttonSettings.SetActive(true);
		}

		public void SetRoomFocusUIState(HotelRoomData roomData, bool renovationInHotel, bool renovatingThisRoom = false, HotelRenovationData renovationData = null, bool enableZoomOutButton = true, bool enableBackButton = true)
		{
			m_buttonZoomOut.SetActive(enableZoomOutButton);
			// The toggle button appears only once the room is fully renovated, and not while it is
			// being renovated again.
			m_buttonToggleRenovations.SetActive(HotelDataService.IsRoomFullyRenovated(roomData) && !renovatingThisRoom);
			m_buttonHome.SetActive(enableBackButton);
			m_buttonSettings.SetActive(false);
			m_buyFloorView.gameObject.SetActive(false);

			// Three cases: with no renovation in the hotel, the overlay is shown with null
			// renovation data. With this room renovating, it is shown with renovationData. With
			// another room renovating, the overlay is left in whatever state it already had.
			if (renovationInHotel)
			{
				if (renovatingThisRoom)
				{
					m_roomUIView.gameObject.SetActive(true);
					m_roomUIView.Refresh(roomData, renovationData);
				}
			}
			else
			{
				m_roomUIView.gameObject.SetActive(true);
				m_roomUIView.Refresh(roomData, null);
			}
		}

		public void SetLobbyFocusUIState()
		{
			m_buttonZoomOut.SetActive(true);
			m_buttonHome.SetActive(false);
			m_buttonSettings.SetActive(false);
		}

		/// <summary>
		/// Called with the countdown. A positive value shows the overlay with the time left, while
		/// zero or less only switches the overlay out of its timer mode and does not hide it.
		/// </summary>
		public void UpdateRoomRenovationUI(float secondsRemaining)
		{
			// Show/hide the room UI overlay.
			if (secondsRemaining > 0.0f)
			{
				m_roomUIView.gameObject.SetActive(true);
				m_roomUIView.UpdateUI(true, secondsRemaining);
			}
			else
			{
				m_roomUIView.UpdateUI(false, 0.0f); // Call to ensure "Rush" state is reverted when finished.
			}
		}

		/// <summary>
		/// Hides the room-level controls. It then rebuilds the decor catalog for the scene
		/// controller's focused room and shows it with the current choice marked.
		/// </summary>
		public void SetChangeDecorUIState(HotelSceneController.RenovationTarget renovationTarget, int currentDecorIndex)
		{
			m_buttonZoomOut.SetActive(false);
			m_roomUIView.gameObject.SetActive(false);
			m_buttonToggleRenovations.SetActive(false);

			m_decorCatalogView.GenerateCatalog(m_sceneController.m_focusedRoom);
			m_decorCatalogView.gameObject.SetActive(true);

			// Refresh after CGs are loaded.
			m_decorCatalogView.Refresh(renovationTarget, currentDecorIndex);
		}

		public void ExitDecorUIState()
		{
			m_roomItemSelectionView.Reset();

			m_decorCatalogView.gameObject.SetActive(false);
		}

		/// <summary>
		/// Moves from the catalog to a preview: the catalog is hidden, the room overlay shows the
		/// grind cost, and the chosen target is highlighted in the room.
		/// </summary>
		public void SetPreviewDecorUIState(HotelRoomView focusedRoom, HotelSceneController.RenovationTarget renovationTarget, int grindCost)
		{
			m_decorCatalogView.gameObject.SetActive(false);
			m_roomUIView.gameObject.SetActive(true);
			m_roomUIView.SetPreviewDecorUIState(grindCost);

			m_roomItemSelectionView.Highlight(focusedRoom, renovationTarget);
		}

		public void SetPreviewPaintUIState(HotelRoomView focusedRoom, HotelSceneController.RenovationTarget renovationTarget)
		{
			m_roomItemSelectionView.Highlight(focusedRoom, renovationTarget);
		}

		/// <summary>
		/// Unlike SetChangeDecorUIState, no catalog rebuild is done. Refresh gets true here, while
		/// the tutorial path passes -1 and false.
		/// </summary>
		public void SetChangePaintUIState(int currentPaintIndex)
		{
			m_buttonZoomOut.SetActive(false);
			m_roomUIView.gameObject.SetActive(false);
			m_buttonToggleRenovations.SetActive(false);

			m_paintCatalogView.gameObject.SetActive(true);
			m_paintCatalogView.Refresh(currentPaintIndex, true);
		}

		public void ExitPaintingUIState()
		{
			m_roomItemSelectionView.Reset();

			m_paintCatalogView.gameObject.SetActive(false);
		}

		/// <summary>
		/// Same position formula as in Initialise: floorIndex 1 gives 2 × k_floorOffset.
		/// </summary>
		public void RefreshBuyFloorUI(int floorIndex)
		{
			m_buyFloorView.Refresh((floorIndex + 1) * HotelFactory.k_floorOffset);
		}

		/// <summary>
		/// This and the other two button handlers set the same mission and click parameters before
		/// logging "uiInteraction". Only UIName changes, and UILocation is built from it, for
		/// example "hotel_zoomOut".
		/// </summary>
		public void TriggerZoomOut()
		{
			m_analyticsService.LogParameter("missionID", "NA");
			m_analyticsService.LogParameter("missionName", "hotelRenovation");
			m_analyticsService.LogParameter("missionType", "regular");
			m_analyticsService.LogParameter("UIAction", "click");

			var uiName = "zoomOut";
			m_analyticsService.LogParameter("UIName", uiName);

			var uiLocation = $"hotel_{uiName}";
			m_analyticsService.LogParameter("UILocation", uiLocation);
			m_analyticsService.LogParameter("UIType", "button");

			m_analyticsService.LogEvent("uiInteraction");

			// Reset rendering
			foreach (var floorView in m_hotelView.m_floorViews)
			{
				foreach (var roomView in floorView.m_roomViews)
				{
					roomView.UpdateGiftState(roomView.m_roomData, floorView);
				}
			}

			m_sceneController.TriggerZoomOut();
		}

		public void TriggerSettingsDialog()
		{
			m_analyticsService.LogParameter("missionID", "NA");
			m_analyticsService.LogParameter("missionName", "hotelRenovation");
			m_analyticsService.LogParameter("missionType", "regular");
			m_analyticsService.LogParameter("UIAction", "click");

			var uiName = "settings";
			m_analyticsService.LogParameter("UIName", uiName);

			var uiLocation = $"hotel_{uiName}";
			m_analyticsService.LogParameter("UILocation", uiLocation);
			m_analyticsService.LogParameter("UIType", "button");

			m_analyticsService.LogEvent("uiInteraction");

			m_dialogService.PushSettingsDialog();
		}

		/// <summary>
		/// Moves the vignette onto the room and always restarts it from fully transparent, so the
		/// fade runs from 0 to targetAlpha whatever state it was left in.
		/// </summary>
		public void SetRoomVignetteActive(Vector3 roomPosition, float tweenDuration, float targetAlpha = 1.0f)
		{
			m_roomVignetteObject.transform.localPosition = roomPosition;
			m_roomVignetteObject.SetActive(true);

			m_roomVignetteCanvasGroup.alpha = 0.0f;

			// Any running fade is stopped first so two fades never fight over the same alpha; a
			// new sequence is made when none is alive, as a stopped or completed one plays nothing.
			TweenUtils.Stop(m_sequenceRoomVignette, false);

			if (m_sequenceRoomVignette == null || !m_sequenceRoomVignette.IsActive())
			{
				m_sequenceRoomVignette = DOTween.Sequence();
			}

			var tweenFade = m_roomVignetteCanvasGroup.DOFade(targetAlpha, tweenDuration).SetEase(Ease.InSine);
			m_sequenceRoomVignette.Append(tweenFade);
		}

		/// <summary>
		/// The mirror of SetRoomVignetteActive: it starts from fully opaque and fades to 0 with an
		/// OutSine ease.
		/// </summary>
		public void SetRoomVignetteInactive(float tweenDuration)
		{
			m_roomVignetteCanvasGroup.alpha = 1.0f;

			TweenUtils.Stop(m_sequenceRoomVignette, false);

			if (m_sequenceRoomVignette == null || !m_sequenceRoomVignette.IsActive())
			{
				m_sequenceRoomVignette = DOTween.Sequence();
			}

			var tweenFade = m_roomVignetteCanvasGroup.DOFade(0.0f, tweenDuration).SetEase(Ease.OutSine);
			m_sequenceRoomVignette.Append(tweenFade);

			// The object is deactivated only after the fade has played, so it stays visible while
			// fading out.
			m_sequenceRoomVignette.AppendCallback(() =>
			{
				m_roomVignetteObject.SetActive(false);
			});
		}

		public void SetIntroUIState()
		{
			m_buttonZoomOut.SetActive(false);
			m_buttonHome.SetActive(false);
			m_buttonSettings.SetActive(false);
			m_buyFloorView.gameObject.SetActive(false);

			// The rush option is shown in the intro only once the "TutorialHotel3" encounter has
			// been recorded; the overlay is hidden either way.
			var rushRenovationActive = m_encounterService.IsEncountered("TutorialHotel3");

			m_roomUIView.SetRushRenovationActive(rushRenovationActive);
			m_roomUIView.gameObject.SetActive(false);

			m_currencyUIGrind.SetClickable(false);
			m_currencyUIPremium.SetClickable(false);
		}

		/// <summary>
		/// The single dialog instance made in Initialise is refreshed with the cost and pushed on
		/// each call, and callers get that shared instance back.
		/// </summary>
		public RushRenovationDialog PushRushDialog(int premiumCost)
		{
			m_dialogRushRenovation.Refresh(premiumCost);
			m_dialogService.PushPriorityDialog(m_dialogRushRenovation);

			return m_dialogRushRenovation;
		}

		/// <summary>
		/// Unlike the room vignette, alpha is not reset first, so an interrupted fade carries on
		/// from the current alpha over a fixed 0.8 seconds with the default ease.
		/// </summary>
		public void TriggerHotelVignetteFade(bool active)
		{
			TweenUtils.Stop(m_sequenceHotelVignette, false);

			if (m_sequenceHotelVignette == null || !m_sequenceHotelVignette.IsActive())
			{
				m_sequenceHotelVignette = DOTween.Sequence();
			}

			var targetAlpha = active ? 1.0f : 0.0f;

			var tweenFade = m_canvasGroupHotelVignette.DOFade(targetAlpha, 0.8f);
			m_sequenceHotelVignette.Append(tweenFade);
		}

		/// <summary>
		/// Logs the click with UIName "toggleRenovations" and then passes the toggle on to the room
		/// overlay.
		/// </summary>
		public void TriggerToggleRenovation()
		{
			m_analyticsService.LogParameter("missionID", "NA");
			m_analyticsService.LogParameter("missionName", "hotelRenovation");
			m_analyticsService.LogParameter("missionType", "regular");
			m_analyticsService.LogParameter("UIAction", "click");

			var uiName = "toggleRenovations";
			m_analyticsService.LogParameter("UIName", uiName);

			var uiLocation = $"hotel_{uiName}";
			m_analyticsService.LogParameter("UILocation", uiLocation);
			m_analyticsService.LogParameter("UIType", "button");

			m_analyticsService.LogEvent("uiInteraction");

			m_roomUIView.TriggerToggleRenovation();
		}

		public void TutorialRevealRenovationButton(HotelSceneController.RenovationTarget renovationTarget)
		{
			m_roomUIView.TutorialRevealRenovationButton(renovationTarget);
		}

		/// <summary>
		/// No GenerateCatalog call is made here, unlike SetChangeDecorUIState. The catalog is
		/// refreshed with -1 before the tutorial highlight is placed on decorIndex.
		/// </summary>
		public void TutorialRevealDecorCatalog(HotelSceneController.RenovationTarget renovationTarget, int decorIndex)
		{
			m_roomUIView.gameObject.SetActive(false);
			m_decorCatalogView.gameObject.SetActive(true);
			m_decorCatalogView.Refresh(renovationTarget, -1); // Use playstate-esk items.

			m_decorCatalogView.TutorialHighlightDecor(decorIndex);
		}

		public void TutorialClearHighlighting()
		{
			m_decorCatalogView.TutorialClearHighlighting();
		}

		public void TutorialRevealPaintCatalog()
		{
			m_roomUIView.gameObject.SetActive(false);
			m_paintCatalogView.gameObject.SetActive(true);
			m_paintCatalogView.Refresh(-1, false);
		}

		public void SetRushRenovationActive(bool state)
		{
			m_roomUIView.SetRushRenovationActive(state);
		}

		public void DisableRoomUI()
		{
			m_roomUIView.gameObject.SetActive(false);
		}

		/// <summary>
		/// The main canvas, home and settings follow state, but zoom-out is hidden whatever the
		/// value is.
		/// </summary>
		public void TutorialSetHomeButtonState(bool state)
		{
			m_objectMainCanvas.SetActive(state);
			m_buttonHome.SetActive(state);
			m_buttonSettings.SetActive(state);
			m_buttonZoomOut.SetActive(false);
		}

		/// <summary>
		/// Hides the room overlay and paint catalog, switches the rush option off and clears any
		/// item highlight; the decor catalog is not touched.
		/// </summary>
		public void TutorialClearHotelUI()
		{
			m_roomUIView.gameObject.SetActive(false);
			m_roomUIView.SetRushRenovationActive(false);
			m_paintCatalogView.gameObject.SetActive(false);

			m_roomItemSelectionView.Reset();
		}

		public void TriggerRevealDecorateProgress()
		{
			m_roomUIView.gameObject.SetActive(true);
		}

		/// <summary>
		/// Shows the room overlay with the rush option on; SetIntroUIState may have left that
		/// option off.
		/// </summary>
		public void TriggerEnableRushRenovationButton()
		{
			m_roomUIView.gameObject.SetActive(true);
			m_roomUIView.SetRushRenovationActive(true);
		}
	}
}
