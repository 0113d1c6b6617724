/*
 * Builds and manages the scrollable decor catalogue shown while a room's furniture is being
 * renovated. Initialise gathers services, binds the canvas to the scene camera, builds the
 * elements through GenerateCatalog and subscribes to the back-button service, which OnDestroy
 * unsubscribes. Refresh shows only the elements matching the chosen slot's type, hides the piece
 * already placed, and records that type for TutorialHighlightDecor, which darkens every element
 * but one. Closing the catalogue, by its button or the back key, logs an analytics event, plays a
 * sound and hands control back to HotelSceneController.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CoreFramework;

namespace Goth
{
    //-------------------------------------------------------------------------
    public sealed class RoomDecorCatalogView : MonoBehaviour
    {
        //---------------------------------------------------------------------
        private const float k_canvasPlaneDistance = 10f;

        //---------------------------------------------------------------------
        [SerializeField] private Canvas m_canvas;
        /// <summary>
        /// Parent of the catalogue elements; GenerateCatalog empties it and refills it in sorted
        /// order, so child order is display order.
        /// </summary>
        [SerializeField] private Transform m_decorContainer;
        [SerializeField] private ScrollRect m_scrollRect;

        //---------------------------------------------------------------------
        private const string k_prefabPathDecorElement = "Prefabs/UI/Hotel/DecorUIElement";

        //---------------------------------------------------------------------
        private GothAudioService m_audioService = null;
        private HotelSceneController m_sceneController = null;
        private HotelDataService m_dataService = null;
        private ProgressionService m_progressionService = null;
        private LocalisationService m_localisationService = null;
        private AnalyticsService m_analyticsService = null;

        /// <summary>
        /// Filled by GenerateCatalog in data-table order; Refresh and the tutorial methods iterate
        /// it, so Initialise must have run first.
        /// </summary>
        private List<DecorUIElementView> m_decorElements = null;

        /// <summary>
        /// Set by Refresh from the renovation target; TutorialHighlightDecor uses it to choose
        /// which element to leave undarkened.
        /// </summary>
        private DecorData.DecorType m_activeDecorType;


        //-------------------------------------------------------------------------
        private void Awake()
        {
        }

        //---------------------------------------------------------------------
        private void OnDestroy()
        {
            // Pairs with the subscription at the end of Initialise, so the service no longer calls
            // into a destroyed view.
            GlobalDirector.Service<BackButtonService>().OnBackButtonPressed -= OnBackButtonPressed;
        }


        //---------------------------------------------------------------------
        public void Initialise(LocalDirector localDirector, HotelSceneController sceneController)
        {
            m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;
            m_analyticsService = GlobalDirector.Service<AnalyticsService>();

            m_sceneController = sceneController;

            m_dataService = GlobalDirector.Service<HotelDataService>();

            // Binds the canvas to the hotel scene's camera, at a plane distance of 10 and on the
            // UI sorting layer.
            m_canvas.worldCamera = m_sceneController.Camera;
            m_canvas.planeDistance = k_canvasPlaneDistance;
            m_canvas.sortingLayerName = SortingLayerName.UI.ToString();

            m_progressionService = GlobalDirector.Service<ProgressionService>();
            m_localisationService = GlobalDirector.Service<LocalisationService>();

            // Called with no room view, so this first build is for floor 1; it needs the data,
            // scene, progression and localisation references set above.
            this.GenerateCatalog();

            // Subscribed once the catalogue exists; OnBackButtonPressed relays the press only
            // while this object is active.
            GlobalDirector.Service<BackButtonService>().OnBackButtonPressed += OnBackButtonPressed;
        }

        //---------------------------------------------------------------------
        public void Refresh(HotelSceneController.RenovationTarget renovationTarget, int currentDecorIndex)
        {
            // Left and right slots share the Side type and the middle slot uses Middle. Any other
            // target, such as Paint, leaves both the stored type and the elements' visibility
            // unchanged.
            switch (renovationTarget)
            {
                case HotelSceneController.RenovationTarget.DecorLeft:
                case HotelSceneController.RenovationTarget.DecorRight:
                    m_activeDecorType = DecorData.DecorType.Side;
                    break;
                case HotelSceneController.RenovationTarget.DecorMiddle:
                    m_activeDecorType = DecorData.DecorType.Middle;
                    break;
            }

            foreach (var decorElement in m_decorElements)
            {
                switch (renovationTarget)
                {
                    case HotelSceneController.RenovationTarget.DecorLeft:
                    case HotelSceneController.RenovationTarget.DecorRight:

                    decorElement.gameObject.SetActive(decorElement.DecorData.m_decorType == DecorData.DecorType.Side);

                    break;
                    case HotelSceneController.RenovationTarget.DecorMiddle:

                    decorElement.gameObject.SetActive(decorElement.DecorData.m_decorType == DecorData.DecorType.Middle);

                    break;
                }

                // Among the elements still visible, the one whose id equals currentDecorIndex is
                // hidden so the piece already in the slot is not offered again, and the rest
                // refresh for this target. For example, with Side pieces 4, 7 and 9 and
                // currentDecorIndex 7, only 4 and 9 stay shown.
                if (decorElement.gameObject.activeSelf)
                {
                    if (decorElement.DecorData.m_id == currentDecorIndex)
                    {
                        decorElement.gameObject.SetActive(false);
                    }
                    else
                    {
                        decorElement.Refresh(renovationTarget);
                    }
                }
            }

            // Every refresh scrolls the list back to its start.
            m_scrollRect.horizontalNormalizedPosition = 0f;
        }

        //---------------------------------------------------------------------
        public void TriggerBackButton()
        {
            // Seven parameters are logged, then the uiInteraction event, with UILocation built as
            // decorationCatalogue_close.
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", "hotelRenovation");
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "close";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "decorationCatalogue", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "closeButton");
            m_analyticsService.LogEvent("uiInteraction", null, false);

            m_audioService.Play2DSound("ButtonSelect_Negative");

            // Leaving renovation is handed to the scene controller; this view does not hide
            // itself.
            m_sceneController.TriggerExitRenovation();
        }

        //---------------------------------------------------------------------
        public void TutorialHighlightDecor(int targetDecorIndex)
        {
            DecorUIElementView targetView = null;

            // Once the TutorialHotel3 step has been encountered, every element is undarkened and
            // nothing is highlighted.
            if (GlobalDirector.Service<FirstEncounterService>().IsEncountered("TutorialHotel3"))
            {
                foreach (var decorElement in m_decorElements)
                {
                    decorElement.SetTutorialDarkenState(false);
                    targetView = decorElement;
                }

                return;

            }

            // The first visible element of the active type is picked in list order, which is
            // data-table order rather than the sorted on-screen order.
            foreach (var decorElement in m_decorElements)
            {
                if (decorElement.DecorData.m_decorType != m_activeDecorType)
                {
                    // -- Only keep the active decor type rendered
                    continue;
                }

                if (decorElement.gameObject.activeSelf)
                {
                    decorElement.SetTutorialDarkenState(false);
                    targetView = decorElement;
                    break;
                }
            }

            // Every element except the chosen one is darkened, including those of other types; if
            // none qualified, targetView is null and all are darkened.
            for (int i = 0; i < m_decorElements.Count; i++)
            {
                if (m_decorElements[i] != targetView)
                {
                    m_decorElements[i].SetTutorialDarkenState(true);
                }
            }
        }

        //---------------------------------------------------------------------
        public void TutorialClearHighlighting()
        {
            // Undoes TutorialHighlightDecor by undarkening every element.
            foreach (var decorElement in m_decorElements)
            {
                decorElement.SetTutorialDarkenState(false);
            }
        }

        //---------------------------------------------------------------------
        public void GenerateCatalog(HotelRoomView roomView = null)
        {
            // Rebuilds the catalogue from the whole decor table; roomView, when given, chooses the
            // floor whose furniture tier is offered.
            List<DecorData> allElementsData = m_dataService.DecorDataTable.GetAllData();

            m_decorElements = new List<DecorUIElementView>(allElementsData.Count);

            //-------------------------------------
            foreach (Transform child in m_decorContainer)
            {
                // Unity defers Destroy until after the current update loop, so the old children
                // still exist while the new ones are added below.
                Destroy(child.gameObject);
            }

            m_decorElements.Clear();

            //-------------------------------------
            GameObject go = null;

            DecorUIElementView decorElement = null;

            // Without a room view the floor defaults to 1. Floors 1 to 5 offer only decor whose
            // m_furnitureTier equals the floor number, floors above 5 offer every non-starting
            // entry, and a floor of 0 or less offers none.
            int floorNo = 1;
            if (roomView != null)
            {
                floorNo = roomView.m_floorView.m_floorNumber;
            }
            Debug.Log(floorNo);


            //-------------------------------------
            for (int i = 0, l = allElementsData.Count; i < l; ++i)
            {
                // The starting-decor check is made on the row's position i in the table.
                if (DecorData.IsStartingDecorIndex(i))
                {
                    continue;
                }

                if(floorNo == 1 && allElementsData[i].m_furnitureTier == 1)
                {
                    // Elements are instantiated with no parent; they join m_decorContainer only in
                    // the sorting pass below.
                    go = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDecorElement);
                    decorElement = go.GetComponentOrAssert<DecorUIElementView>();

                    string prefabNameLocalised = m_localisationService.GetLocalisedText("Decor", allElementsData[i].m_prefabName);

                    decorElement.Initialise(m_sceneController, m_progressionService, allElementsData[i], prefabNameLocalised);

                    m_decorElements.Add(decorElement);
                }

                if (floorNo == 2 && allElementsData[i].m_furnitureTier == 2)
                {
                    go = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDecorElement);
                    decorElement = go.GetComponentOrAssert<DecorUIElementView>();

                    string prefabNameLocalised = m_localisationService.GetLocalisedText("Decor", allElementsData[i].m_prefabName);

                    decorElement.Initialise(m_sceneController, m_progressionService, allElementsData[i], prefabNameLocalised);

                    m_decorElements.Add(decorElement);
                }

                if (floorNo == 3 && allElementsData[i].m_furnitureTier == 3)
                {
                    go = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDecorElement);
                    decorElement = go.GetComponentOrAssert<DecorUIElementView>();

                    string prefabNameLocalised = m_localisationService.GetLocalisedText("Decor", allElementsData[i].m_prefabName);

                    decorElement.Initialise(m_sceneController, m_progressionService, allElementsData[i], prefabNameLocalised);

                    m_decorElements.Add(decorElement);
                }

                if (floorNo == 4 && allElementsData[i].m_furnitureTier == 4)
                {
                    go = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDecorElement);
                    decorElement = go.GetComponentOrAssert<DecorUIElementView>();

                    string prefabNameLocalised = m_localisationService.GetLocalisedText("Decor", allElementsData[i].m_prefabName);

                    decorElement.Initialise(m_sceneController, m_progressionService, allElementsData[i], prefabNameLocalised);

                    m_decorElements.Add(decorElement);
                }

                if (floorNo == 5 && allElementsData[i].m_furnitureTier == 5)
                {
                    go = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDecorElement);
                    decorElement = go.GetComponentOrAssert<DecorUIElementView>();

                    string prefabNameLocalised = m_localisationService.GetLocalisedText("Decor", allElementsData[i].m_prefabName);

                    decorElement.Initialise(m_sceneController, m_progressionService, allElementsData[i], prefabNameLocalised);

                    m_decorElements.Add(decorElement);
                }

                // Above floor 5 the tier is not checked, so all tiers appear together and the sort
                // below groups them.
                if (floorNo > 5)
                {
                    go = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathDecorElement);
                    decorElement = go.GetComponentOrAssert<DecorUIElementView>();

                    string prefabNameLocalised = m_localisationService.GetLocalisedText("Decor", allElementsData[i].m_prefabName);

                    decorElement.Initialise(m_sceneController, m_progressionService, allElementsData[i], prefabNameLocalised);

                    m_decorElements.Add(decorElement);
                }
            }

            //-------------------------------------
            var elementsList = new List<DecorUIElementView>(m_decorElements);

            DecorUIElementView lowestTier = null;

            while (elementsList.Count > 0)
            {
                lowestTier = elementsList.GetFirst();

                for (int i = 1; i < elementsList.Count; i++)
                {
                    if (elementsList[i].DecorData.m_furnitureTier < lowestTier.DecorData.m_furnitureTier)
                    {
                        lowestTier = elementsList[i];
                    }

                    if (elementsList[i].DecorData.m_furnitureTier == lowestTier.DecorData.m_furnitureTier && elementsList[i].DecorData.m_grindCost < lowestTier.DecorData.m_grindCost)
                    {
                        lowestTier = elementsList[i];
                    }
                }
                // Passing false for worldPositionStays keeps the prefab's local layout values
                // under the container.
                lowestTier.transform.SetParent(m_decorContainer, false);
                elementsList.Remove(lowestTier);
            }
        }

        //-------------------------------------------------------------------------
        private void OnBackButtonPressed()
        {
            // activeSelf checks only this object's own flag, not whether a parent is inactive.
            if (gameObject.activeSelf)
            {
                this.TriggerBackButton();
            }
        }
    }
}
