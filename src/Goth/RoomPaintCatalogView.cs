/*
 * Builds and drives the paint catalogue used when repainting a room. Initialise stores the scene
 * controller and services and creates one element per paint table row. Refresh resets the panel to
 * its choose-a-paint state and hides starting paints and the room's current paint. A paint click
 * stores the choice and its cost, shows the cost and the Accept button, and previews the colours
 * in the room. Accept sends that id and cost to HotelSceneController for purchase, while Back
 * leaves painting, and each of these three actions logs a uiInteraction analytics event.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using CoreFramework;

namespace Goth
{
    //-------------------------------------------------------------------------
    public sealed class RoomPaintCatalogView : MonoBehaviour
    {
        //---------------------------------------------------------------------
        private const string k_prefabPathPaintElement = "Prefabs/UI/Hotel/PaintUIElement";


        //---------------------------------------------------------------------
        [SerializeField] GameObject m_objectAcceptButton;
        [SerializeField] GameObject m_objectBackButton;
        [SerializeField] Transform m_paintContainer;
        [SerializeField] ScrollRect m_scrollRect;
        [SerializeField] GameObject m_costObject;
        [SerializeField] GameObject m_choosePaintObject;
        [SerializeField] TextMeshProUGUI m_costText;


        private AnalyticsService m_analyticsService = null;
        private HotelSceneController m_sceneController = null;
        private HotelDataService m_hotelDataService = null;
        private GothAudioService m_audioService = null;

        private List<PaintUIElementView> m_paintElements = null;

        /// <summary>
        /// Both hold int.MaxValue until the first TriggerPaintClicked; Refresh hides the Accept
        /// button, which only reappears once a click has set them.
        /// </summary>
        private int m_selectedPaintID = int.MaxValue;
        private int m_selectedPaintCost = int.MaxValue;


        //-------------------------------------------------------------------------
        private void Awake()
        {
            // If the language service supplies a Cyrillic font, the cost label switches to it;
            // otherwise the prefab's font stays.
            var cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
            if (cyrillicFont != null)
            {
                m_costText.font = cyrillicFont;
            }
        }

        //---------------------------------------------------------------------
        public void Initialise(LocalDirector localDirector, HotelSceneController sceneController)
        {
            m_sceneController = sceneController;

            m_audioService = GlobalDirector.Service<AudioService>() as GothAudioService;
            m_hotelDataService = GlobalDirector.Service<HotelDataService>();
            m_analyticsService = GlobalDirector.Service<AnalyticsService>();

            // The elements are built once here; Refresh only toggles them and never recreates
            // them.
            this.GenerateCatalog();
        }

        //---------------------------------------------------------------------
        public void Refresh(int currentPaintIndex, bool backButtonEnabled = true)
        {
            foreach (var paintElement in m_paintElements)
            {
                // Starting paints are always hidden, and other paints are shown unless they are
                // the room's current paint. With currentPaintIndex 3, element 3 is hidden and
                // every other non-starting element is visible.
                if (!PaintData.IsStartingPaintIndex(paintElement.m_index))
                {
                    paintElement.gameObject.SetActive(paintElement.m_index != currentPaintIndex);
                }

                else
                {
                    paintElement.gameObject.SetActive(false);
                }
            }

            m_scrollRect.horizontalNormalizedPosition = 0f;

            // Resets the footer: Accept and the cost stay hidden and the choose-paint prompt shows
            // until a paint is clicked; passing false for backButtonEnabled hides Back.
            m_objectAcceptButton.SetActive(false);
            m_costObject.SetActive(false);
            m_choosePaintObject.SetActive(true);
            m_objectBackButton.SetActive(backButtonEnabled);
        }

        //---------------------------------------------------------------------
        public void TriggerBackButton()
        {
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", "hotelRenovation");
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "close";
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "decorationPaint", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "closeButton");
            m_analyticsService.LogEvent("uiInteraction", null, false);

            m_audioService.Play2DSound("ButtonSelect_Negative");

            m_sceneController.TriggerExitPainting();
        }

        //---------------------------------------------------------------------
        public void TriggerAcceptButton()
        {
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", "hotelRenovation");
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            // The id is appended to the UI name, so paint 7 logs UIName paintConfirm7 and
            // UILocation decorationPaint_paintConfirm7.
            string uiName = "paintConfirm" + m_selectedPaintID.ToString();
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "decorationPaint", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction", null, false);

            m_audioService.Play2DSound("ButtonSelect_Positive");

            // Purchase is left to the scene controller, using the id and cost stored by the last
            // click.
            m_sceneController.TriggerPurchasePaint(m_selectedPaintID, m_selectedPaintCost);
        }


        //---------------------------------------------------------------------
        public void TriggerPaintClicked(int paintIndex)
        {
            // A click records the paint's id and grind cost, swaps the prompt for the cost label,
            // shows Accept and previews the colours; clicking another paint overwrites the choice.
            var paintData = m_hotelDataService.PaintDataTable.GetData(paintIndex);

            m_selectedPaintID = paintIndex;
            m_selectedPaintCost = paintData.m_grindCost;

            m_costText.text = m_selectedPaintCost.ToString();

            m_costObject.SetActive(true);
            m_choosePaintObject.SetActive(false);

            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", "hotelRenovation");
            m_analyticsService.LogParameter("missionType", "regular");
            m_analyticsService.LogParameter("UIAction", "click");
            string uiName = "paint" + m_selectedPaintID.ToString();
            m_analyticsService.LogParameter("UIName", uiName);
            string uiLocation = string.Format("{0}_{1}", "decorationPaint", uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction", null, false);

            m_objectAcceptButton.SetActive(true);

            m_audioService.Play2DSound("ButtonSelect_Positive");

            // Previews the paint's primary and secondary colours on the room before anything is
            // bought.
            m_sceneController.SetTemporaryRoomColours(paintData.m_primaryColour, paintData.m_secondaryColour);
        }


        //---------------------------------------------------------------------
        private void GenerateCatalog()
        {
            var allElementsData = m_hotelDataService.PaintDataTable.GetAllData();

            var numElements = allElementsData.Count;

            m_paintElements = new List<PaintUIElementView>(numElements);

            GameObject go = null;

            PaintUIElementView paintElement = null;

            for (int i = 0; i < numElements; ++i)
            {
                // Elements are parented straight into the container in table order, and each
                // receives its row index i, which Refresh compares with the starting and current
                // paint indexes.
                go = ResourceUtils.LoadAndInstantiateGameObject(k_prefabPathPaintElement, m_paintContainer);
                paintElement = go.GetComponentOrAssert<PaintUIElementView>();

                paintElement.Initialise(this, m_hotelDataService, i);

                m_paintElements.Add(paintElement);
            }
        }
    }
}
