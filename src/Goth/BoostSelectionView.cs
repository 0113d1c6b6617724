/*
 * Builds the boost picker shown before a level: one row per boost whose unlock level is the
 * current level or a level present in the progression level data. Each row shows either the owned
 * quantity or the premium cost. A click on a row logs a UI analytics event. If the row is useable,
 * the click also raises OnBoostSelected, which the parent view handles by toggling the boost in
 * its selection. When the boost's balance is zero, the parent instead spends premium currency on
 * one unit and selects it, then refreshes every row. The parent's Initialise must run first,
 * because it resolves the services and creates the rows; after that, TriggerPlay hands the
 * selected list to OnPlayPressed listeners.
 */
using System.Collections.Generic;
using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Goth
{
    /// <summary>
    /// One row of the picker for a single BoostData. It has selected and unselected panels, a buy
    /// button that shows the premium cost, a use icon that shows the owned quantity, and a
    /// darkening overlay for rows that cannot be used.
    /// </summary>
    public sealed class BoostSelectionElementView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_textCost         = null;
        [SerializeField] private TextMeshProUGUI m_textTitle        = null;
        [SerializeField] private TextMeshProUGUI m_textQuantity     = null;
        [SerializeField] private GameObject      m_buttonBuy        = null;
        [SerializeField] private GameObject      m_iconUse          = null;
        [SerializeField] private Transform       m_boostIconContainer = null;
        [SerializeField] private TextMeshProUGUI m_textDescription  = null;
        [SerializeField] private Button          m_buttonMain       = null;
        /// <summary>
        /// Refresh always sets this panel and the unselected one to opposite states, so exactly one
        /// of them is visible.
        /// </summary>
        [SerializeField] private GameObject      m_objectPanelSelected   = null;
        [SerializeField] private GameObject      m_objectPanelUnselected = null;
        [SerializeField] private GameObject      m_objectDarken = null;
        
        private GothDataService       m_gothDataService    = null;
        private LocalisationService   m_localisationService    = null;
        /// <summary>
        /// Taken from the "DefaultPlayerBank" account. Refresh reads boost balances from it under
        /// the boost type's name.
        /// </summary>
        private BankAccount         m_account                = null;

        private BoostData m_data      = null;
        /// <summary>
        /// When false, the row stays darkened, never shows as selected, hides buy and use, and its
        /// clicks do not raise OnBoostSelected.
        /// </summary>
        private bool      m_useable   = false;

        /// <summary>
        /// Reads m_data, so it is only valid after Initialise has run.
        /// </summary>
        public BoostType BoostType => m_data.m_boostType;

        public event BoostSelectionDelegate OnBoostSelected;
        
        private void Awake()
        {
            // The description starts hidden and is only shown while info mode is on, through
            // SetInfoVisible.
            m_textDescription.gameObject.SetActive(false);
            
            // The title, quantity and description switch to the Cyrillic font only when the
            // language service returns one.
            TMP_FontAsset cyrillicFontAsset = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
            
            if (cyrillicFontAsset != null)
            {
                m_textTitle.font = cyrillicFontAsset;
                m_textQuantity.font = cyrillicFontAsset;
                m_textDescription.font = cyrillicFontAsset;
            }
        }
        
        /// <summary>
        /// Stores the data and the useable flag, instantiates the boost icon prefab into the
        /// container, and caches the services used by Refresh. Each call instantiates another icon,
        /// so it is expected to run once per row.
        /// </summary>
        public void Initialise(BoostData data, bool useable)
        {
            m_localisationService = GlobalDirector.Service<LocalisationService>();
            
            m_data      = data;
            m_useable   = useable;

            // create our instance
            var boostIcon = ResourceUtils.LoadAndInstantiateGameObject(m_data.m_prefabPathIcon);
            // Passing false keeps the icon's local transform values relative to the container
            // instead of preserving its world position.
            boostIcon.transform.SetParent(m_boostIconContainer, false);
            
            // cache bank account
            m_account = GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
            
            m_gothDataService = GlobalDirector.Service<GothDataService>();
            
            if (!m_useable)
            {
                m_buttonBuy.SetActive(false);
                m_iconUse.SetActive(false);
            }
            
            // The overlay mirrors the useable flag, so every unusable row is darkened.
            m_objectDarken.SetActive(!useable);
        }

        /// <summary>
        /// Re-reads the localised title and description on every call, then applies the selection
        /// state and the buy-or-use display. It must follow Initialise, because it uses the cached
        /// localisation service and account.
        /// </summary>
        public void Refresh(bool selected)
        {
            m_textTitle.text       = m_localisationService.GetLocalisedText("Game", m_data.m_localisationKey);
            m_textDescription.text = m_localisationService.GetLocalisedText("Game", m_data.m_descriptionKey);

            if (!m_useable)
            {
                // An unusable row is never drawn as selected, even if the parent's list contains
                // its type.
                selected = false;
            }
            
            m_objectPanelSelected.SetActive(selected);
            m_objectPanelUnselected.SetActive(!selected);
            
            if (m_useable)
            {
                // The balance is keyed by the enum name, so for example the HP boost is read from
                // the "HP" balance.
                int quantity = m_account.GetBalance(m_data.m_boostType.ToString());
            
                // With a balance of 3, the quantity text shows "3" and the use icon replaces the
                // buy button. With 0, the buy button appears with the premium cost from
                // BoosterConfig.
                if (quantity > 0)
                {
                    m_textQuantity.text = quantity.ToString();
                    m_buttonBuy.SetActive(false);
                    m_iconUse.SetActive(true);
                }
                else
                {
                    m_buttonBuy.SetActive(true);
                    m_iconUse.SetActive(false);
                    m_textCost.text = BoosterConfig.GetPremiumCostForBoosterType(m_data.m_boostType).ToString();
                }
            }
        }

        /// <summary>
        /// The analytics event is logged for every click, useable or not, with a location such as
        /// "boostSelect_HP".
        /// </summary>
        public void OnButtonClicked()
        {
            AnalyticsService analyticsService = GlobalDirector.Service<AnalyticsService>();
            
            analyticsService.LogParameter("UIAction", "click");

            string rawName = m_data.m_boostType.ToString();
            analyticsService.LogParameter("UIName", rawName);
            string location = string.Format("{0}_{1}", "boostSelect", rawName);
            analyticsService.LogParameter("UILocation", location);
            analyticsService.LogParameter("UIType", "button");
                
            analyticsService.LogEvent("uiInteraction", null, false);
            
            // Requires both a subscriber and a useable row, so clicks on darkened rows only
            // produce analytics.
            if (OnBoostSelected != null && m_useable)
            {
                OnBoostSelected(m_data.m_boostType);
            }
        }

        /// <summary>
        /// Info mode hides the buy and use controls and the icon, shows the description, and
        /// disables the main button so that rows cannot be selected. Leaving info mode restores buy
        /// or use for useable rows according to the balance.
        /// </summary>
        public void SetInfoVisible(bool showInfo)
        {
            if (showInfo)
            {
                m_buttonBuy.SetActive(false);
                m_iconUse.SetActive(false);
            }
            else
            {
                if (m_useable)
                {
                    // This balance is read under the data's id rather than the enum name used in
                    // Refresh.
                    int quantity = m_account.GetBalance(m_data.m_id);
            
                    if (quantity > 0)
                    {
                        m_iconUse.SetActive(true);
                    }
                    else
                    {
                        m_buttonBuy.SetActive(true);
                    }
                }
            }
            
            m_boostIconContainer.gameObject.SetActive(!showInfo);
            // Disabling the Button component blocks clicks while the description is shown.
            m_buttonMain.enabled = !showInfo;
            m_textDescription.gameObject.SetActive(showInfo);
        }

        public delegate void BoostSelectionDelegate(BoostType boostType);
    }

    /// <summary>
    /// Owns the picker rows and the list of selected boost types. It also handles buying a boost
    /// with premium currency, the back button, the info toggle and the show and hide animations.
    /// </summary>
    public sealed class BoostSelectionView : MonoBehaviour
    {
        [SerializeField] private GameObject      m_prefabBoostElement = null;
        [SerializeField] private Transform       m_boostsContainer    = null;
        [SerializeField] private Animator        m_animator           = null;
        
        private ProgressionService    m_progressionService = null;
        private AnalyticsService      m_analyticsService   = null;
        private BankAccount           m_account            = null;
        private GothDialogService     m_dialogService      = null;
        private GothDataService       m_gothDataService    = null;
        private IAPService            m_iapService         = null;
        private GothAudioService      m_audioService       = null;
        
        /// <summary>
        /// Flipped by TriggerToggleInfo and pushed to every row.
        /// </summary>
        private bool           m_showInfo               = false;
        
        private List<BoostSelectionElementView> m_uiElements            = new List<BoostSelectionElementView>();
        /// <summary>
        /// Created in Initialise. The same list instance is passed to OnPlayPressed listeners, so
        /// any later change to the selection is visible to them.
        /// </summary>
        private List<BoostType>                 m_selectedBoosts        = null;
        
        /// <summary>
        /// The type and cost of the boost being bought. OnBoostSelected sets them and the purchase
        /// handlers read them.
        /// </summary>
        private BoostType                       m_boostPurchaseType;
        private int                             m_boostPurchaseCost  = 0;

        public event PlayPressedDelegate OnPlayPressed;

        private void Awake()
        {
        }

        /// <summary>
        /// Loads all boost data, caches the services, removes stale last-selected boosts, creates a
        /// row for each unlocked boost, and draws the rows with nothing selected.
        /// </summary>
        public void Initialise(LocalDirector localDirector, LevelController levelController)
        {
            BoostDataLoader boostDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<BoostData>() as BoostDataLoader;
            List<BoostData> boostData = boostDataLoader.GetAllItems() ;
            m_analyticsService   = GlobalDirector.Service<AnalyticsService>();
            m_progressionService = GlobalDirector.Service<ProgressionService>();
            m_account            = GlobalDirector.Service<BankService>().GetAccount("DefaultPlayerBank");
            m_dialogService      = GlobalDirector.Service<DialogService>() as GothDialogService;
            m_gothDataService    = GlobalDirector.Service<GothDataService>();
            m_iapService         = GlobalDirector.Service<IAPService>();
            m_audioService       = GlobalDirector.Service<AudioService>() as GothAudioService;

            // listen to back button
            GlobalDirector.Service<BackButtonService>().OnBackButtonPressed += OnBackButtonPressed;
            
            //Get Current Level
            int currentLevel = levelController.GetLevelNumber();
            
            // True when any boost unlocks at the current level. In that case only boosts unlocking
            // at this level are useable, and older unlocked boosts are shown darkened.
            bool currentLevelHasBoost = false;
            // See if current level has boost
            foreach (var boostItem in boostData)
            {
                if (boostItem.m_levelUnlocked == currentLevel)
                {
                    currentLevelHasBoost = true;
                    break;
                }
            }
            
            // A reference to the stored list, so removals below change the progression data
            // itself.
            List<BoostType> lastSelectedBoosts = m_progressionService.ProgressionData.m_lastSelectedBoosts;
            
            // Stored last-used boosts with a zero balance are removed from the progression data.
            // The list is edited during the loop, so the count and the index both step back after
            // each removal.
            if (lastSelectedBoosts.Count > 0)  //Sanity check whether the players has a booster count of 0 or not. 
            {
                // For example, with [HP, Seeker] where HP has a zero balance: index 0 is removed,
                // count drops to 1 and index becomes -1, and the loop's increment brings it back
                // to 0 so that Seeker is checked.
                for (int count =  lastSelectedBoosts.Count, index = 0; index < count; index++)
                {
                    if (m_account.GetBalance(lastSelectedBoosts[index].ToString()) == 0)
                    {
                        m_progressionService.ProgressionData.m_lastSelectedBoosts.RemoveAt(index);
                        count--;
                        index--;
                    }
                }
            }

            // The selection starts empty. The cleaned last-selected list is not copied into it
            // here.
            m_selectedBoosts = new List<BoostType>();
            
            foreach (BoostData item in boostData)
            {
                // A boost is shown when it unlocks at the current level or when progression level
                // data has an entry keyed by its unlock level.
                bool isLevelUnlocked = item.m_levelUnlocked == currentLevel ||  m_progressionService.ProgressionData.m_levelData.ContainsKey(item.m_levelUnlocked);

                bool useable = true;
                // For example, on level 5 with boosts unlocking at 3 and 5 both shown, only the
                // level-5 boost is useable. If no boost unlocks at level 5, every shown boost is
                // useable.
                if (isLevelUnlocked && currentLevelHasBoost)
                {
                    useable = item.m_levelUnlocked == currentLevel;
                }
                
                
                if (isLevelUnlocked)
                {
                    GameObject     element    = Instantiate(m_prefabBoostElement, m_boostsContainer);
                    BoostSelectionElementView view = element.GetComponentOrAssert<BoostSelectionElementView>();
                    view.Initialise(item, useable);
                    view.OnBoostSelected += OnBoostSelected;
        
                    m_uiElements.Add(view);   
                }
            }
            
            // The first draw, with every row unselected.
            RefreshUI();
        }
        
        private void OnDestroy()
        {
            // Unsubscribing stops the back button service from calling into a destroyed view.
            GlobalDirector.Service<BackButtonService>().OnBackButtonPressed -= OnBackButtonPressed;
        }

        private void OnBackButtonPressed()
        {
            // The back button acts as Play only while this object is active and no dialog is open.
            if (gameObject.activeSelf && !m_dialogService.AreDialogsOpen())
            {
                TriggerPlay();
            }
        }
        
        public void TriggerPlay()
        {
            
            // For example, with HP selected, Hoover shown but not selected, and Seeker not shown,
            // the value is "hp1_hoover0_seekerN".
            string boostValue = string.Format("hp{0}_hoover{1}_seeker{2}", GetBoostValue(BoostType.HP), GetBoostValue(BoostType.Hoover), GetBoostValue(BoostType.Seeker));
            m_analyticsService.LogParameter("boostSelected", boostValue);

            m_analyticsService.LogParameter("UIAction", "click");
            string rawName = "play";
            m_analyticsService.LogParameter("UIName", rawName);
            string location = string.Format("{0}_{1}", "boostSelect", rawName);
            m_analyticsService.LogParameter("UILocation", location);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction", null, false);
            
            if (OnPlayPressed != null)
            {
                // Listeners receive the live selection list.
                OnPlayPressed(m_selectedBoosts);
            }
        }

        /// <summary>
        /// Toggles info mode, logs the click, plays a positive sound when entering and a negative
        /// one when leaving, and applies the state to every row.
        /// </summary>
        public void TriggerToggleInfo()
        {
            m_showInfo = !m_showInfo;
            
            m_analyticsService.LogParameter("UIAction", "click");
            string rawName = "info";
            m_analyticsService.LogParameter("UIName", rawName);
            string location = string.Format("{0}_{1}", "boostSelect", rawName);
            m_analyticsService.LogParameter("UILocation", location);
            m_analyticsService.LogParameter("UIType", "button");
            m_analyticsService.LogEvent("uiInteraction", null, false);
            
            if (m_showInfo)
            {
                m_audioService.Play2DSound("ButtonSelect_Positive", 0);
            }
            else
            {
                m_audioService.Play2DSound("ButtonSelect_Negative", 0);
            }
            
            foreach (BoostSelectionElementView element in m_uiElements)
            {
                element.SetInfoVisible(m_showInfo);
            }
        }

        /// <summary>
        /// Adds the boost without checking its balance or whether it is already selected, then
        /// redraws.
        /// </summary>
        public void TutorialRefreshBoostUI(BoostType selectedBoost)
        {
            m_selectedBoosts.Add(selectedBoost); 
            RefreshUI();
        }
        
        public void Show()
        {
            m_audioService.Play2DSound("ButtonSelect_Positive", 0);
            // Show and Hide only set animator triggers. TriggerDismissed deactivates the object,
            // after which the back button is ignored.
            m_animator.SetTrigger("Show");
        }

        /// <summary>
        /// During initial setup the hide is silent.
        /// </summary>
        public void Hide(bool initialSetup = false)
        {
            if (!initialSetup)
            {
                m_audioService.Play2DSound("ButtonSelect_Negative", 0);
            }
            m_animator.SetTrigger("Hide");
        }

        public void TriggerRevealed()
        {
        }
        
        public void TriggerDismissed()
        {
            gameObject.SetActive(false);
        }
        

        /// <summary>
        /// Handles three cases. An already selected boost is deselected. An owned boost is
        /// selected. An unowned boost is bought, or the premium store opens if it cannot be
        /// afforded. Every case ends with a redraw.
        /// </summary>
        private void OnBoostSelected(BoostType boostType)
        {
            if (m_selectedBoosts.Contains(boostType))
            {
                m_audioService.Play2DSound("ButtonSelect_Negative", 0);
                
                // remove selection if already selected 
                m_selectedBoosts.Remove(boostType);
            }
            else
            {
                if (m_account.GetBalance(boostType.ToString()) > 0)
                {
                    m_audioService.Play2DSound("ButtonSelect_Positive", 0);
                    
                    // add selection if has item
                    m_selectedBoosts.Add(boostType);
                }
                else
                {
                    // Kept in fields so the purchase handlers can read the same type and cost.
                    m_boostPurchaseType = boostType;
                    m_boostPurchaseCost = BoosterConfig.GetPremiumCostForBoosterType(m_boostPurchaseType);

                    // When the player cannot afford it, the premium store opens and nothing is
                    // selected.
                    if (!m_account.CanAfford("Premium", m_boostPurchaseCost))
                    {
                        m_analyticsService.LogParameter("buttonSource", "outOfGems");
                        m_iapService.ShowStore(IAPType.Premium);
                    }
                    else
                    {
                        // For example, at a cost of 20 with 50 premium, premium drops to 30, the
                        // boost balance goes from 0 to 1, and the boost is selected.
                        m_account.Withdraw("Premium", m_boostPurchaseCost);
                        m_audioService.Play2DSound("PremiumCurrency", 0);
                        
                        m_account.Deposit(m_boostPurchaseType.ToString(), 1);
                        
                        // add selection if has item
                        m_selectedBoosts.Add(m_boostPurchaseType);
                        RefreshUI();
                    }
                }
            }

            RefreshUI();
        }

        /// <summary>
        /// Pushes each row's selected state from m_selectedBoosts and redraws its text and
        /// controls.
        /// </summary>
        private void RefreshUI()
        {
            // update our elements
            foreach (var element in m_uiElements)
            {
                bool selected = m_selectedBoosts.Contains(element.BoostType);
                
                element.Refresh(selected);
            }
        }

        /// <summary>
        /// Follows the same buy-and-select steps as the direct purchase in OnBoostSelected. On
        /// success it also detaches from the dialog and dismisses it. When the boost is
        /// unaffordable, the dialog stays open and both handlers stay attached.
        /// </summary>
        private void OnBoostPurchaseConfirmed(PurchaseConfirmationDialog dialog)
        {
            if (!m_account.CanAfford("Premium", m_boostPurchaseCost))
            {
                m_analyticsService.LogParameter("buttonSource", "outOfGems");
                m_iapService.ShowStore(IAPType.Premium);
            }
            else
            {
                m_account.Withdraw("Premium", m_boostPurchaseCost);
                m_audioService.Play2DSound("PremiumCurrency", 0);
                
                m_account.Deposit(m_boostPurchaseType.ToString(), 1);
                
                // add selection if has item
                m_selectedBoosts.Add(m_boostPurchaseType);
                
                dialog.OnPurchaseCancelled -= OnBoostPurchaseCancelled;
                dialog.OnPurchaseConfirmed -= OnBoostPurchaseConfirmed;
                dialog.TriggerDismiss();

                RefreshUI();
            }
        }

        /// <summary>
        /// Detaching both handlers stops the dialog from calling back after it is dismissed.
        /// </summary>
        private void OnBoostPurchaseCancelled(PurchaseConfirmationDialog dialog)
        {
            dialog.OnPurchaseCancelled -= OnBoostPurchaseCancelled;
            dialog.OnPurchaseConfirmed -= OnBoostPurchaseConfirmed;
            dialog.TriggerDismiss();
        }

        /// <summary>
        /// Gives "N" when there are no rows or the type has no row, and "0" when nothing is
        /// selected. Otherwise it gives 1 or 0 depending on whether the type is selected.
        /// </summary>
        private string GetBoostValue(BoostType boostType)
        {
            if (m_uiElements.IsNullOrEmpty())
            {
                return "N";
            }

            if (m_selectedBoosts.IsNullOrEmpty())
            {
                return "0";
            }

            bool isBoostInList = m_uiElements.Find(view => view.BoostType == boostType) != null;

            if (isBoostInList)
            {
                bool isBoostSelected = m_selectedBoosts.Contains(boostType);
                int boostInt = isBoostSelected ? 1 : 0;
                return boostInt.ToString();
            }

            return "N";
        }

        public delegate void PlayPressedDelegate(List<BoostType> selectedBoosts);
    }
}
