/*
 * Shows a countdown over the room being renovated and reacts when the countdown reaches zero. If
 * the room's other slots are already renovated, it finishes the renovation: it marks a gift on the
 * room, calls the scene controller and saves. Otherwise it shows a completion marker. Initialise
 * must supply the services and views before SetActive(true) arms the view. The first Update after
 * arming positions the view and decides what to show, and later Updates tick the countdown until
 * it ends. When the countdown ends, or no renovation is in progress, m_state is cleared and Update
 * does nothing until SetActive is called again.
 */
using CoreFramework;
using TMPro;
using UnityEngine;

namespace Goth
{
    public sealed class RoomRenovationProgressView : MonoBehaviour
    {
        /// <summary>
        /// The font size passed to TimeUtils.GetFormattedTime.
        /// </summary>
        private const int k_timeFontSize = 20;
        
        [SerializeField] private GameObject m_objectRenovationProgress = null;
        [SerializeField] private GameObject m_objectRenovationComplete = null;
        [SerializeField] private TextMeshProUGUI m_textRenovationTime = null;
        
        private HotelDataService       m_dataService    = null;
        private HotelView              m_hotelView      = null;
        private HotelSceneController   m_sceneController = null;
        
        /// <summary>
        /// m_state gates all work in Update. While m_refreshed is false, the next Update runs the
        /// full pass, which includes positioning.
        /// </summary>
        private bool m_state     = false;
        private bool m_refreshed = false;

        private void Awake()
        {
            // Both displays stay hidden until the first full Update pass decides what to show.
            m_objectRenovationProgress.SetActive(false);
            m_objectRenovationComplete.SetActive(false);
            
            TMP_FontAsset cyrillicFontAsset = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
            
            if (cyrillicFontAsset != null)
            {
                m_textRenovationTime.font = cyrillicFontAsset;
            }            
        }

        private void Update()
        {
            if (m_state)
            {
                // The full pass runs once per SetActive call. Later frames only take the countdown
                // branch.
                if (!m_refreshed)
                {
                    m_refreshed = true;

                    // countdownRunning decides whether the progress display stays visible and
                    // whether Update keeps ticking.
                    bool countdownRunning       = false;
                    // Set when a renovation exists but its time has already run out at the moment
                    // of the full pass.
                    bool renovationFinalisation = false;

                    if (m_dataService.RenovationInProgress())
                    {
                        // set our position
                        Vector3 position = HotelFactory.k_floorOffset * m_dataService.HotelData.m_renovationData.m_floor;
        
                        // Odd room numbers shift left and even ones shift right; room 3 moves by
                        // minus k_roomXOffset and room 4 by plus k_roomXOffset.
                        if (m_dataService.HotelData.m_renovationData.m_room % 2 > 0)
                        {
                            position.x -= HotelFloorView.k_roomXOffset;
                        }
                        else
                        {
                            position.x += HotelFloorView.k_roomXOffset;
                        }
        
                        transform.localPosition = position;
                        
                        float timeRemaining = m_dataService.GetRenovationTimeRemaining();
                        
                        if (timeRemaining > 0f)
                        {
                            countdownRunning = true;

                            // update the countdown
                            m_textRenovationTime.text = TimeUtils.GetFormattedTime(timeRemaining, k_timeFontSize);
                        }
                        else
                        {
                            renovationFinalisation = true;
                        }
                    }
                
                    if (renovationFinalisation)
                    {
                        if (IfRoomIsFullyRenovated())
                        {
                            // m_room is 1-based, hence the minus 1 when indexing the room views. A
                            // lootBoxAvailable value of 2 is left unchanged. Any other value
                            // becomes 1, shows the gift image, and adds the room to the lobby's
                            // gift list.
                            if (m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1].m_roomData.m_lootBoxAvailable != 2)
                            {
                                m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1].m_roomData.m_lootBoxAvailable = 1;
                                m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1].m_giftImageUnlocked.SetActive(true);
                                m_hotelView.LobbyView.m_roomsWithGifts.Add(m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1]);
                            }
                            
                            // Finishes the renovation, then checks whether a floor can be
                            // unlocked, then saves.
                            m_sceneController.FinishRenovation(false, true, m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1]);
                            m_sceneController.m_buyFloorUI.CheckForFloorUnlock();
                            m_dataService.Save(false);
                        }
                        else
                        {
                            // update the general renovation display
                            m_objectRenovationComplete.SetActive(renovationFinalisation);
                        }
                    }
                        
                    // update the general renovation display
                    m_objectRenovationProgress.SetActive(countdownRunning);

                    // keep updating only while the countdown runs
                    m_state = countdownRunning;
                }
                else
                {
                    // Later frames only refresh the countdown text and do not recompute the
                    // position.
                    float timeRemaining = m_dataService.GetRenovationTimeRemaining();
                    
                    if (timeRemaining > 0f)
                    {
                        // update the countdown
                        m_textRenovationTime.text = TimeUtils.GetFormattedTime(timeRemaining, k_timeFontSize);
                    }
                    else
                    {
                        // Repeats the full pass's finalisation for a countdown that runs out while
                        // the view is active.
                        if (IfRoomIsFullyRenovated())
                        {
                            if (m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1].m_roomData.m_lootBoxAvailable != 2)
                            {
                                m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1].m_roomData.m_lootBoxAvailable = 1;
                                m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1].m_giftImageUnlocked.SetActive(true);
                                m_hotelView.LobbyView.m_roomsWithGifts.Add(m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1]);
                            }
                            
                            m_sceneController.FinishRenovation(false, true, m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1]);
                            m_sceneController.m_buyFloorUI.CheckForFloorUnlock();
                            m_dataService.Save(false);
                        }
                        else
                        {
                            // update the general renovation display
                            m_objectRenovationComplete.SetActive(true);
                        }
                        
                        // update the general renovation display
                        m_objectRenovationProgress.SetActive(false);
                        // stop updating
                        m_state = false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when the room's renovation stage is above 4. Otherwise it returns true
        /// only when the three slots other than the one just finished are all off their starting
        /// index. For example, after DecorLeft, the background, right and middle slots must all be
        /// non-starting. Any other target returns false.
        /// </summary>
        private bool IfRoomIsFullyRenovated()
        {
            HotelSceneController.RenovationTarget renovationStepYouJustFinished = m_dataService.HotelData.m_renovationData.m_renovationTarget;
            HotelRoomView hotelRoomView = m_hotelView.m_roomViews[m_dataService.HotelData.m_renovationData.m_room - 1];

            if (hotelRoomView.m_roomData.m_renovationStage > 4)
            {
                return false;
            }
            if (renovationStepYouJustFinished == HotelSceneController.RenovationTarget.Paint)
            {
                if (!DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorLeft) && !DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorRight) && !DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorMiddle))
                {
                    return true;
                }
            }
            else if (renovationStepYouJustFinished == HotelSceneController.RenovationTarget.DecorLeft)
            {
                if (!PaintData.IsStartingPaintIndex(hotelRoomView.m_roomData.m_backgroundID) && !DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorRight) && !DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorMiddle))
                {
                    return true;
                }
            }
            else if (renovationStepYouJustFinished == HotelSceneController.RenovationTarget.DecorRight)
            {
                if (!PaintData.IsStartingPaintIndex(hotelRoomView.m_roomData.m_backgroundID) && !DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorLeft) && !DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorMiddle))
                {
                        return true;
                    
                }
            }
            else if (renovationStepYouJustFinished == HotelSceneController.RenovationTarget.DecorMiddle)
            {

                if (!PaintData.IsStartingPaintIndex(hotelRoomView.m_roomData.m_backgroundID)&& !DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorRight)&& !DecorData.IsStartingDecorIndex(hotelRoomView.m_roomData.m_decorLeft))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only stores references. It must run before SetActive(true), because Update dereferences
        /// all three.
        /// </summary>
        public void Initialise(HotelDataService dataService, HotelView hotelView, HotelSceneController sceneController)
        {
            m_dataService    = dataService;
            m_hotelView      = hotelView; 
            m_sceneController = sceneController;
        }

        /// <summary>
        /// Unrelated to GameObject.SetActive. Setting it clears m_refreshed so that the next Update
        /// runs the full pass. Deactivating also hides both displays immediately.
        /// </summary>
        public void SetActive(bool state)
        {
            // enable/disable selection
            m_state = state;

            // mark as refreshed
            m_refreshed = false;

            // reset the displays to off if we are deactivating
            if (!m_state)
            {
                // update the general renovation display
                m_objectRenovationComplete.SetActive(false);
                // update the general renovation display
                m_objectRenovationProgress.SetActive(false);
            }
        }
    }
}
