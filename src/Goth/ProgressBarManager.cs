/*
 * Drives a four-group renovation progress bar for one hotel room, where each group has a
 * background, an icon, a checkmark and a filled bar that links it to the next group.
 * SetDefaultState blanks every group. UpdateStaticProgressBar and UpdateDynamicProgressBar each
 * redraw the four groups from the stage codes stored on HotelRoomData. Both first call
 * SetRenovatedDefault while the room's renovation stage is 0, so the codes are seeded from the
 * decor and paint already chosen. All drawing goes through SetProgressBarGroup, and groups are
 * drawn in order one to four: every shown group rewrites group four's filled bar, so the last
 * shown group decides it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Goth
{
    /// <summary>
    /// Sprites under From Project Files are swapped onto the Image references under Prefab
    /// references; the bar's images are never created or destroyed here, only enabled, disabled or
    /// given a new sprite.
    /// </summary>
    public class ProgressBarManager : MonoBehaviour
    {
        // -- Project Files
        [Header("From Project Files")]
        [SerializeField]
        Sprite m_renovationNotStarted;

        /// <summary>
        /// Icon for a group whose stage code is 1; dynamic mode also uses it for code 3.
        /// </summary>
        [SerializeField]
        Sprite m_furnitureRenovationIcon;

        /// <summary>
        /// Icon for stage code 2; dynamic mode also uses it for code 4.
        /// </summary>
        [SerializeField]
        Sprite m_paintJobIcon;

        /// <summary>
        /// Background for dynamic stage codes 3 and 4; static drawing never uses it.
        /// </summary>
        [SerializeField]
        Sprite m_redBackground;

        /// <summary>
        /// Background for every shown group in static mode, and in dynamic mode for every non-zero
        /// code except 3 and 4.
        /// </summary>
        [SerializeField]
        Sprite m_greenBackground;

        // -- Prefab References
        [Header("Prefab references")]
        [SerializeField]
        Image m_groupOneBackground;

        [SerializeField]
        Image m_groupOneIcon;

        [SerializeField]
        Image m_groupOneCheckmark;

        /// <summary>
        /// Group one's filled bar is passed as the incoming link when group two is drawn, so it
        /// lights only when group two shows as done; groups two and three's bars work the same way
        /// for the next group.
        /// </summary>
        [SerializeField]
        Image m_groupOneFilledBar;

        [SerializeField]
        Image m_groupTwoBackground;

        [SerializeField]
        Image m_groupTwoIcon;

        [SerializeField]
        Image m_groupTwoCheckmark;

        [SerializeField]
        Image m_groupTwoFilledBar;

        [SerializeField]
        Image m_groupThreeBackground;

        [SerializeField]
        Image m_groupThreeIcon;

        [SerializeField]
        Image m_groupThreeCheckmark;

        [SerializeField]
        Image m_groupThreeFilledBar;

        [SerializeField]
        Image m_groupFourBackground;

        [SerializeField]
        Image m_groupFourIcon;

        [SerializeField]
        Image m_groupFourCheckmark;

        /// <summary>
        /// Group four has no following group, so SetProgressBarGroup writes this bar directly and
        /// lights it only for the last stage.
        /// </summary>
        [SerializeField]
        Image m_groupFourFilledBar;

        [SerializeField]
        Image m_lockedGiftImage;

        [SerializeField]
        Button m_getHintButton;

        [SerializeField]
        GameObject m_rewardHintText;

        private int m_renovatedFurnitureCount = 0;


        // -- Default State
        public void SetDefaultState()
        {
            // -- Group 1
            m_groupOneBackground.enabled = false;
            // Icons are reset to the not-started sprite rather than hidden, so each group keeps a
            // placeholder icon while its background, checkmark and link bar are off.
            m_groupOneIcon.sprite = m_renovationNotStarted;
            m_groupOneCheckmark.enabled = false;
            m_groupOneFilledBar.enabled = false;

            // -- Group 2
            m_groupTwoBackground.enabled = false;
            m_groupTwoIcon.sprite = m_renovationNotStarted;
            m_groupTwoCheckmark.enabled = false;
            m_groupTwoFilledBar.enabled = false;

            // -- Group 3
            m_groupThreeBackground.enabled = false;
            m_groupThreeIcon.sprite = m_renovationNotStarted;
            m_groupThreeCheckmark.enabled = false;
            m_groupThreeFilledBar.enabled = false;

            // -- Group 4
            m_groupFourBackground.enabled = false;
            m_groupFourIcon.sprite = m_renovationNotStarted;
            m_groupFourCheckmark.enabled = false;
            m_groupFourFilledBar.enabled = false;

            // -- Hide the extra text for the final item
            m_rewardHintText.SetActive(false);
        }


        // == 1. SET THE ALREADY RENOVATED PROGRESSION
        public void SetRenovatedDefault(HotelRoomData roomData)
        {
            // Counts the slots already changed: each of the three decor positions and the paint
            // that is no longer at its starting index adds one, giving 0 to 4. Only the count
            // matters, not which slot changed, so groups fill from one upward. A count of 0
            // matches no branch, so nothing is written and m_renovationStage stays 0, which makes
            // the next update count again.
            int renovatedFurnitureCount = 0;

            // -- How many items have been renovated already?
            if (!DecorData.IsStartingDecorIndex(roomData.m_decorLeft)) { renovatedFurnitureCount++; }
            if (!DecorData.IsStartingDecorIndex(roomData.m_decorMiddle)) { renovatedFurnitureCount++; }
            if (!DecorData.IsStartingDecorIndex(roomData.m_decorRight)) { renovatedFurnitureCount++; }
            if (!PaintData.IsStartingPaintIndex(roomData.m_backgroundID)) { renovatedFurnitureCount++; }

            // -- If one item
            if (renovatedFurnitureCount == 1)
            {
                // Seeded codes are written back into roomData, so the caller's redraw that
                // follows, and any later call that sees a non-zero m_renovationStage, read them
                // instead of counting again.
                roomData.m_stageOne = 1;
                roomData.m_renovationStage = 1;

                // Static drawing with code 1 gives a green background, a checkmark and the
                // furniture icon; group one has no incoming link bar.
                SetProgressBarGroup(m_groupOneBackground,
                                    m_groupOneCheckmark,
                                    m_groupOneIcon,
                                    renovationTarget: 1,
                                    renovationStage: 1);

            }
            // -- If two items
            else if (renovatedFurnitureCount == 2)
            {
                roomData.m_stageOne = 1;
                roomData.m_stageTwo = 1;
                roomData.m_renovationStage = 2;

                SetProgressBarGroup(m_groupOneBackground,
                                    m_groupOneCheckmark,
                                    m_groupOneIcon,
                                    renovationTarget: 1,
                                    renovationStage: 1);

                // Passing group one's filled bar lights the link between groups one and two.
                SetProgressBarGroup(m_groupTwoBackground,
                                    m_groupTwoCheckmark,
                                    m_groupTwoIcon,
                                    renovationTarget: 1,
                                    renovationStage: 2,
                                    m_groupOneFilledBar);
            }
            // -- If three items
            else if (renovatedFurnitureCount == 3)
            {
                roomData.m_stageOne = 1;
                roomData.m_stageTwo = 1;
                roomData.m_stageThree = 1;
                roomData.m_renovationStage = 3;

                SetProgressBarGroup(m_groupOneBackground,
                                    m_groupOneCheckmark,
                                    m_groupOneIcon,
                                    renovationTarget: 1,
                                    renovationStage: 1);

                SetProgressBarGroup(m_groupTwoBackground,
                                    m_groupTwoCheckmark,
                                    m_groupTwoIcon,
                                    renovationTarget: 1,
                                    renovationStage: 2,
                                    m_groupOneFilledBar);

                SetProgressBarGroup(m_groupThreeBackground,
                                    m_groupThreeCheckmark,
                                    m_groupThreeIcon,
                                    renovationTarget: 1,
                                    renovationStage: 3,
                                    m_groupTwoFilledBar);
            }
            // -- If all four items
            else if (renovatedFurnitureCount == 4)
            {
                roomData.m_stageOne = 1;
                roomData.m_stageTwo = 1;
                roomData.m_stageThree = 1;
                // Group four is seeded with code 2 rather than 1, so it alone gets the paint icon:
                // a room with all three decor pieces and the paint changed shows three furniture
                // icons and then one paint icon.
                roomData.m_stageFour = 2;
                roomData.m_renovationStage = 4;

                SetProgressBarGroup(m_groupOneBackground,
                                    m_groupOneCheckmark,
                                    m_groupOneIcon,
                                    renovationTarget: 1,
                                    renovationStage: 1);

                SetProgressBarGroup(m_groupTwoBackground,
                                    m_groupTwoCheckmark,
                                    m_groupTwoIcon,
                                    renovationTarget: 1,
                                    renovationStage: 2,
                                    m_groupOneFilledBar);

                SetProgressBarGroup(m_groupThreeBackground,
                                    m_groupThreeCheckmark,
                                    m_groupThreeIcon,
                                    renovationTarget: 1,
                                    renovationStage: 3,
                                    m_groupTwoFilledBar);

                // Uses the code 2 just written, and lastStage, so group four's own filled bar
                // lights as well as the link from group three.
                SetProgressBarGroup(m_groupFourBackground,
                                    m_groupFourCheckmark,
                                    m_groupFourIcon,
                                    roomData.m_stageFour,
                                    renovationStage: 4,
                                    m_groupThreeFilledBar,
                                    lastStage: true);
            }
        }


        // == 2. PROGRESS BAR DIRECTOR
        public void UpdateDynamicProgressBar(HotelRoomData roomData)
        {
            // -- Set any already renovated progression
            if (roomData.m_renovationStage == 0)
            {
                // Seeding draws the groups once in static style, and the four dynamic calls below
                // then redraw every group from the stored codes. In dynamic mode code 0 hides a
                // group, 1 and 2 show it green and checked, and 3 and 4 show it red without a
                // checkmark. For example, codes 1, 0, 3, 0 give group one green with the furniture
                // icon, group two hidden along with group one's link, group three red with the
                // furniture icon, and group four hidden.
                SetRenovatedDefault(roomData);
            }


            // == GROUP 1
            SetProgressBarGroup(m_groupOneBackground,
                                m_groupOneCheckmark,
                                m_groupOneIcon,
                                roomData.m_stageOne,
                                renovationStage: 1,
                                isDynamic: true);


            // == GROUP 2
            SetProgressBarGroup(m_groupTwoBackground,
                                m_groupTwoCheckmark,
                                m_groupTwoIcon,
                                roomData.m_stageTwo,
                                renovationStage: 2,
                                m_groupOneFilledBar,
                                isDynamic: true);


            // == GROUP 3
            SetProgressBarGroup(m_groupThreeBackground,
                                m_groupThreeCheckmark,
                                m_groupThreeIcon,
                                roomData.m_stageThree,
                                renovationStage: 3,
                                m_groupTwoFilledBar,
                                isDynamic: true);


            // == GROUP 4
            SetProgressBarGroup(m_groupFourBackground,
                                m_groupFourCheckmark,
                                m_groupFourIcon,
                                roomData.m_stageFour,
                                renovationStage: 4,
                                m_groupThreeFilledBar,
                                isDynamic: true,
                                lastStage: true);
        }


        // == 3. STATIC PROGRESS BAR DIRECTOR
        public void UpdateStaticProgressBar(HotelRoomData roomData)
        {
            // -- If we have the starting decor and paint selected, show the default state
            if (PaintData.IsStartingPaintIndex(roomData.m_backgroundID) &&
                DecorData.IsStartingDecorIndex(roomData.m_decorLeft) &&
                DecorData.IsStartingDecorIndex(roomData.m_decorMiddle) &&
                DecorData.IsStartingDecorIndex(roomData.m_decorRight))
            {
                // When all four slots still hold their starting values, the bar is blanked and no
                // stage codes are read or seeded.
                SetDefaultState();
                return;
            }

            // -- Set any already renovated progression
            if (roomData.m_renovationStage == 0)
            {
                // In static drawing any non-zero code shows as done, with a green background and a
                // checkmark; codes other than 1 and 2 leave the icon as it was.
                SetRenovatedDefault(roomData);
            }


            // == GROUP 1
            SetProgressBarGroup(m_groupOneBackground,
                                m_groupOneCheckmark,
                                m_groupOneIcon,
                                roomData.m_stageOne,
                                renovationStage: 1);


            // == GROUP 2
            SetProgressBarGroup(m_groupTwoBackground,
                                m_groupTwoCheckmark,
                                m_groupTwoIcon,
                                roomData.m_stageTwo,
                                renovationStage: 2,
                                m_groupOneFilledBar);


            // == GROUP 3
            SetProgressBarGroup(m_groupThreeBackground,
                                m_groupThreeCheckmark,
                                m_groupThreeIcon,
                                roomData.m_stageThree,
                                renovationStage: 3,
                                m_groupTwoFilledBar);


            // == GROUP 4
            SetProgressBarGroup(m_groupFourBackground,
                                m_groupFourCheckmark,
                                m_groupFourIcon,
                                roomData.m_stageFour,
                                renovationStage: 4,
                                m_groupThreeFilledBar,
                                lastStage: true);
        }

        // == 4. SET PROGRESS BAR GROUP
        private void SetProgressBarGroup(Image groupBackground,
                                         Image groupCheckmark,
                                         Image groupIcon,
                                         int renovationTarget,
                                         int renovationStage,
                                         Image groupBarFilled = null,
                                         bool isDynamic = false,
                                         bool lastStage = false)
        {
            // renovationTarget is the group's stage code. groupBarFilled is the link bar leading
            // into this group, which is the previous group's filled bar; it is null for group one,
            // so every use is null-checked.
            if (!isDynamic)
            {
                // Code 0 hides the group's background, checkmark and incoming link but not its
                // icon, so the not-started or last-set icon stays visible.
                if (renovationTarget == 0) // -- Disabled
                {
                    groupBackground.enabled = false;
                    groupCheckmark.enabled = false;

                    if (groupBarFilled != null)
                    {
                        groupBarFilled.enabled = false;
                    }
                }
                else
                {
                    // Every shown group writes group four's bar: groups one to three switch it off
                    // and group four switches it on. Drawing group four last therefore leaves it
                    // lit when group four is shown, and off when an earlier group is the last one
                    // shown.
                    if (lastStage)
                    {
                        m_groupFourFilledBar.enabled = true;
                    }
                    else
                    {
                        m_groupFourFilledBar.enabled = false;
                    }

                    groupBackground.enabled = true;

                    groupBackground.sprite = m_greenBackground;
                    groupCheckmark.enabled = true;

                    // Only codes 1 and 2 choose an icon; any other non-zero code keeps the current
                    // icon while still drawing green and checked.
                    if (renovationTarget == 1)
                    {
                        groupIcon.sprite = m_furnitureRenovationIcon;
                    }
                    else if (renovationTarget == 2)
                    {
                        groupIcon.sprite = m_paintJobIcon;
                    }
                    if (groupBarFilled != null)
                    {
                        groupBarFilled.enabled = true;
                    }
                }
            }
            else if (isDynamic)
            {
                if (renovationTarget == 0) // -- Disabled
                {
                    groupBackground.enabled = false;
                    groupCheckmark.enabled = false;

                    if (groupBarFilled != null)
                    {
                        groupBarFilled.enabled = false;
                    }
                }
                else
                {
                    groupBackground.enabled = true;
                    // As in static mode, each shown group writes group four's own bar, which only
                    // group four's done stage lights.
                    m_groupFourFilledBar.enabled = lastStage && (renovationTarget == 1 || renovationTarget == 2);

                    // -- If Red, do Red; otherwise, do Green
                    if (renovationTarget == 3 || renovationTarget == 4)
                    {
                        // Codes 3 and 4 draw red with no checkmark and leave the incoming link bar
                        // as it was, neither lighting nor clearing it.
                        groupBackground.sprite = m_redBackground;
                        groupCheckmark.enabled = false;
                    }
                    else
                    {
                        // Every code other than 0, 3 and 4 lands here, so an unexpected value such
                        // as 5 still draws green and checked.
                        groupBackground.sprite = m_greenBackground;
                        groupCheckmark.enabled = true;

                        if (groupBarFilled != null)
                        {
                            groupBarFilled.enabled = true;
                        }
                    }

                    // -- Check for icon type
                    if (renovationTarget == 1 || renovationTarget == 3) // -- Green or Red
                    {
                        // Codes 1 and 3 take the furniture icon and codes 2 and 4 the paint icon;
                        // any other code keeps the current sprite.
                        groupIcon.sprite = m_furnitureRenovationIcon;
                    }
                    else if (renovationTarget == 2 || renovationTarget == 4)
                    {
                        groupIcon.sprite = m_paintJobIcon;
                    }
                }
            }
        }
    }
}
