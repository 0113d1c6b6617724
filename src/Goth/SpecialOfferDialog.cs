/*
 * Drives the special-offer and loot-box popup. Callers fill the title, hero picture, item grid and
 * cost row; the player's close or confirm choice is then logged to analytics, the dialog is
 * dismissed, and OnDialogResult reports false or true. Item rows are instantiated from a prefab
 * into the grid, which is cleared first on each fill. Icon and picture lookups use maps built in
 * Awake from serialized sprites, and the text elements switch to the language service's Cyrillic
 * font when one exists. Loot-box drop-table entries are grouped into display categories and ranked
 * Common, Rare or Epic by their share of the total weight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Goth
{
    /// <summary>
    /// Each value needs a sprite in m_Pictures, since SetPicture uses the dictionary indexer and an
    /// unmapped value would throw; all six are mapped in Awake.
    /// </summary>
    public enum SpecialOfferPicture
    {
        StarterPack,
        HeroesPack,
        TimedLootbox,
        KeysLootbox,
        PremiumLootbox,
        RenovationLootbox,
    }

    public enum SpecialOfferItemRarity
    {
        Common,
        Rare,
        Epic
    }

    /// <summary>
    /// Chooses which cost row SetCost shows; Unavailable shows none and also hides the confirm
    /// button.
    /// </summary>
    public enum SpecialOfferCostType
    {
        Iap,
        Rv,
        Keys,
        Premium,
        Free,
        RenovationLocked,
        RenovationOpen,
        Unavailable
    }

    public sealed class SpecialOfferDialog : GothDialogView
    {
        /// <summary>
        /// Assigned by the caller rather than in the Inspector. Both dismiss paths call into it
        /// when m_isForLootboxStore is set and the active scene is LevelSelect, so it must be set
        /// in that case.
        /// </summary>
        [HideInInspector]
        public LevelSelectUIView  m_levelSelectUI;
        
        [HideInInspector]
        public bool m_isForLootboxStore = false;
        public event Action<SpecialOfferDialog, bool> OnDialogResult;

        /// <summary>
        /// Built in Awake, not as field initializers like the name map, because they reference
        /// serialized instance fields, which C# field initializers cannot use.
        /// </summary>
        private Dictionary<IAPType, Sprite> m_ItemTypeToSpriteMap;
        private Dictionary<SpecialOfferPicture, Sprite> m_Pictures;

        /// <summary>
        /// Display names appended to row text; both SetItems overloads use the indexer, so an item
        /// type missing here throws KeyNotFoundException.
        /// </summary>
        private Dictionary<IAPType, string>     m_ItemTypeToNameMap = new Dictionary<IAPType, string>
        {
            { IAPType.Grind, "Coins" },
            { IAPType.Premium, "Gems" },
            { IAPType.Boost, "Boosters" },
            { IAPType.BoostHP, "Hearts" },
            { IAPType.BoostHoover, "Hoovers" },
            { IAPType.BoostSeeker, "Seekers" },
            { IAPType.InfiniteEnergy, "Energy" },
            { IAPType.Key, "Keys" },
            { IAPType.NoAds, "No-Ads" },
            { IAPType.Heroes, "Heroes"}
        };

        /// <summary>
        /// Prefix for the UILocation analytics value; until SetTitle sets it, the logged location
        /// starts with an underscore, such as "_close".
        /// </summary>
        private string m_AnalyticsLocation = string.Empty;

        private TMP_FontAsset m_cyrillicFont;
        
        protected override void Awake()
        {
            base.Awake();

            m_ItemTypeToSpriteMap = new Dictionary<IAPType, Sprite>
            {
                { IAPType.Grind, m_IconGrind },
                { IAPType.Premium, m_IconPremium },
                { IAPType.Boost, m_IconBoost },
                { IAPType.BoostHP, m_IconBoostHp },
                { IAPType.BoostHoover, m_IconBoostHoover },
                { IAPType.BoostSeeker, m_IconBoostSeeker },
                { IAPType.InfiniteEnergy, m_IconStamina },
                { IAPType.Key, m_IconKey },
                { IAPType.NoAds, m_IconNoAds },
                { IAPType.Heroes, m_IconHeroes }
            };

            m_Pictures = new Dictionary<SpecialOfferPicture, Sprite>
            {
                { SpecialOfferPicture.StarterPack, m_starterPackPicture },
                { SpecialOfferPicture.HeroesPack, m_heroesPackPicture },
                { SpecialOfferPicture.TimedLootbox, m_timedLootboxPicture },
                { SpecialOfferPicture.KeysLootbox, m_keysLootboxPicture },
                { SpecialOfferPicture.PremiumLootbox, m_premiumLootboxPicture },
                { SpecialOfferPicture.RenovationLootbox, m_renovationBoxPicture }
            };
            
            // Fetched once here; a null result leaves every text on its prefab font.
            m_cyrillicFont = GlobalDirector.Service<LanguageService>().GetCyrillicFont();
        }

        public void SetTitle(string title, string analyticsLocation)
        {
            if (m_cyrillicFont != null)
            {
                m_Title.font = m_cyrillicFont;
            }
            
            m_Title.text = title;
            
            m_AnalyticsLocation = analyticsLocation;
        }

        public void SetPicture(SpecialOfferPicture picture)
        {
            m_BigPicture.sprite = m_Pictures[picture];
        }
        
        public void SetItems(Dictionary<IAPType, int> items)
        {
            m_grid.ClearChildren();
            
            foreach (var item in items)
            {
                var uiElementObj = Instantiate(m_SpecialOfferElementPrefab, m_grid.transform);
                var uiElement = uiElementObj.GetComponent<SpecialOfferUiElement>();

                if (m_cyrillicFont != null)
                {
                    uiElement.description.font = m_cyrillicFont;
                }

                uiElement.image.sprite = GetSpriteForItemType(item.Key);
                
                // Non-positive counts print no number, so Grind 500 shows "500 Coins" while NoAds
                // 0 shows " No-Ads", with a leading space from the format.
                string amount = item.Value > 0 ? item.Value.ToString() : string.Empty;
                uiElement.description.text = string.Format("{0} {1}", amount, m_ItemTypeToNameMap[item.Key]);
            }
        }

        /// <summary>
        /// Key selector for the grouping in the list overload. The three boost kinds collapse to
        /// Boost and the three characters to Character, so each set shows as one row; other item
        /// types stay separate.
        /// </summary>
        private LootBoxData.LootBoxItem GroupItems(LootBoxContentsData lootBoxContentsData)
        {
            switch (lootBoxContentsData.m_itemType)
            {
                case LootBoxData.LootBoxItem.BoostSeeker:
                case LootBoxData.LootBoxItem.BoostHoover:
                case LootBoxData.LootBoxItem.BoostHealth:
                    return LootBoxData.LootBoxItem.Boost;

                case LootBoxData.LootBoxItem.CharacterPedro:
                case LootBoxData.LootBoxItem.CharacterHank:
                case LootBoxData.LootBoxItem.CharacterWendy:
                    return LootBoxData.LootBoxItem.Character;

                default:
                    return lootBoxContentsData.m_itemType;
            }
        }
    
        public void SetItems(List<LootBoxContentsData> items)
        {
            // Logs the raw drop table, one item type and weight per line, before grouping.
            Debug.Log("Droptable \n" + string.Join("\n", items.Select(x => x.m_itemType + " " + x.m_weight).ToArray()));
            m_grid.ClearChildren();
            // A group's weight is its largest member weight, not the sum: Seeker 10, Hoover 6 and
            // Health 4 give one Boost row of weight 10.
            var groupedItems = items.GroupBy(GroupItems).Select(group => new LootboxItem(){ itemType = group.Key, weight = group.Select(item => item.m_weight).Max() });
            // The total sums the ungrouped entries, so in that example the boosts add 20 to it,
            // and rarity compares the group's maximum against this total.
            var totalWeight = items.Sum(x => x.m_weight);
            foreach (LootboxItem item in groupedItems)
            {
                var uiElementObj = Instantiate(m_SpecialOfferElementPrefab, m_grid.transform);
                var uiElement = uiElementObj.GetComponent<SpecialOfferUiElement>();

                if (m_cyrillicFont != null)
                {
                    uiElement.rarity.font = m_cyrillicFont;
                    uiElement.description.font = m_cyrillicFont;
                }

                // Grouped characters map to Heroes; every other item type goes through
                // IAPData.LootBoxItemToIAP.
                IAPType iapType = item.itemType == LootBoxData.LootBoxItem.Character ? IAPType.Heroes : IAPData.LootBoxItemToIAP(item.itemType);

                SpecialOfferItemRarity rarity = GetItemRarity(item, totalWeight);
                uiElement.panel.sprite = GetPanelForRarity(rarity);
                uiElement.panel.enabled = true;

                uiElement.rarity.text = rarity.ToString();

                uiElement.image.sprite = GetSpriteForItemType(iapType);
                uiElement.description.text = m_ItemTypeToNameMap[iapType];
            }
        }

        /// <summary>
        /// Thresholds on the weight share. With a total of 100, weight 20 (0.20) is Common, 8
        /// (0.08) is Rare and 5 (0.05) is Epic; a share of exactly 0.11 is still Common and exactly
        /// 0.06 still Rare.
        /// </summary>
        private SpecialOfferItemRarity GetItemRarity(LootboxItem item, float totalWeight)
        {
            return item.weight / totalWeight >= 0.11f ? SpecialOfferItemRarity.Common : item.weight / totalWeight >= 0.06f ? SpecialOfferItemRarity.Rare : SpecialOfferItemRarity.Epic;
        }

        /// <summary>
        /// Hides all seven cost rows first, so only the row for type stays visible whatever an
        /// earlier call showed. amount is only written for Iap, Keys and Premium; the other types
        /// ignore it.
        /// </summary>
        public void SetCost(SpecialOfferCostType type, string amount = "")
        {
            m_IapCostObject.SetActive(false);
            m_RvCostObject.SetActive(false);
            m_KeysCostObject.SetActive(false);
            m_PremiumCostObject.SetActive(false);
            m_FreeCostObject.SetActive(false);
            m_RenovateObject.SetActive(false);
            m_OpenBoxObject.SetActive(false);
            m_ConfirmButtonObject.SetActive(type != SpecialOfferCostType.Unavailable);

            // Only the IAP price text switches font; the keys and premium cost texts keep their
            // prefab font.
            if (m_cyrillicFont != null)
            {
                m_IapCost.font = m_cyrillicFont;
            }

            switch (type)
            {
                case SpecialOfferCostType.Iap:
                    m_IapCostObject.SetActive(true);
                    m_IapCost.text = amount;
                    break;

                case SpecialOfferCostType.Rv:
                    m_RvCostObject.SetActive(true);
                    break;

                case SpecialOfferCostType.Keys:
                    m_KeysCostObject.SetActive(true);
                    m_KeysCost.text = amount;
                    break;

                case SpecialOfferCostType.Premium:
                    m_PremiumCostObject.SetActive(true);
                    m_PremiumCost.text = amount;
                    break;

                case SpecialOfferCostType.Free:
                    m_FreeCostObject.SetActive(true);
                    break;

                case SpecialOfferCostType.RenovationLocked:
                    m_RenovateObject.SetActive(true);
                    break;

                case SpecialOfferCostType.RenovationOpen:
                    m_OpenBoxObject.SetActive(true);
                    break;

                case SpecialOfferCostType.Unavailable:
                    break;
            }
        }

        /// <summary>
        /// Sets the four UI parameters before logging the uiInteraction event; with an analytics
        /// location of "store", UILocation becomes "store_close". The negative sound plays before
        /// base dismissal, and listeners get false only after dismissal has started.
        /// </summary>
        public override void TriggerDismiss()
        {
            m_analyticsService.LogParameter("UIAction", "click");

            string uiName = "close";
            m_analyticsService.LogParameter("UIName", uiName);
            
            string uiLocation = string.Format("{0}_{1}", m_AnalyticsLocation, uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            
            m_analyticsService.LogParameter("UIType", "closeButton");
            m_analyticsService.LogEvent("uiInteraction");
            
            // Goes back to the loot-box view in LevelSelect when this dialog was opened for the
            // loot-box store; both conditions must hold.
            if (string.Equals(SceneManager.GetActiveScene().name, "LevelSelect") && m_isForLootboxStore)
            {
                m_levelSelectUI.TriggerShowLootboxes();
            }
            m_audioService.Play2DSound("ButtonSelect_Negative");
            base.TriggerDismiss();
            OnDialogResult.SafeInvoke(this, false);
        }

        /// <summary>
        /// Mirrors TriggerDismiss with name confirm and type buyButton, but plays no sound and
        /// reports true to OnDialogResult.
        /// </summary>
        public void TriggerConfirm()
        {
            m_analyticsService.LogParameter("UIAction", "click");

            string uiName = "confirm";
            m_analyticsService.LogParameter("UIName", uiName);
            
            string uiLocation = string.Format("{0}_{1}", m_AnalyticsLocation, uiName);
            m_analyticsService.LogParameter("UILocation", uiLocation);
            
            m_analyticsService.LogParameter("UIType", "buyButton");
            m_analyticsService.LogEvent("uiInteraction");
            
            if (string.Equals(SceneManager.GetActiveScene().name, "LevelSelect") && m_isForLootboxStore)
            {
                m_levelSelectUI.TriggerShowLootboxes();
            }
            
            base.TriggerDismiss();
            OnDialogResult.SafeInvoke(this, true);
        }

        /// <summary>
        /// Ignores back presses until the dialog is revealed, then treats them as a close.
        /// </summary>
        protected override void OnBackButtonPressed()
        {
            if (IsRevealed())
            {
                TriggerDismiss();
            }
        }

        /// <summary>
        /// Throws for any value outside the three rarities; GetItemRarity only returns those three.
        /// </summary>
        private Sprite GetPanelForRarity(SpecialOfferItemRarity rarity)
        {
            switch (rarity)
            {
                case SpecialOfferItemRarity.Common:
                    return m_IconCommon;

                case SpecialOfferItemRarity.Rare:
                    return m_IconRare;

                case SpecialOfferItemRarity.Epic:
                    return m_IconEpic;

                default:
                    throw new UnityException("Unexpected 'rarity' value");
            }
        }

        /// <summary>
        /// Unlike the name map, a missing type yields a null sprite instead of an exception.
        /// </summary>
        private Sprite GetSpriteForItemType(IAPType type)
        {
            Sprite result = null;
            m_ItemTypeToSpriteMap.TryGetValue(type, out result);
            return result;
        }

        /// <summary>
        /// Public, unlike the other cost objects; SetCost shows it for every cost type except
        /// Unavailable.
        /// </summary>
        public GameObject       m_ConfirmButtonObject;
        [SerializeField]
        private GameObject      m_IapCostObject;
        [SerializeField]
        private GameObject      m_RvCostObject;
        [SerializeField]
        private GameObject      m_KeysCostObject;
        [SerializeField]
        private GameObject      m_PremiumCostObject;
        [SerializeField]
        private GameObject      m_FreeCostObject;
        [SerializeField]
        private GameObject      m_RenovateObject;
        [SerializeField]
        private GameObject      m_OpenBoxObject;

        [SerializeField]
        private TMP_Text            m_Title;
        [SerializeField]
        private TMP_Text            m_IapCost;
        [SerializeField]
        private TMP_Text            m_KeysCost;
        [SerializeField]
        private TMP_Text            m_PremiumCost;

        [SerializeField]
        private GameObject          m_grid;
        [SerializeField]
        private GameObject          m_SpecialOfferElementPrefab;
        [SerializeField]
        private Image               m_BigPicture;

        [SerializeField]
        private Sprite              m_IconCommon;
        [SerializeField]
        private Sprite              m_IconRare;
        [SerializeField]
        private Sprite              m_IconEpic;
        [SerializeField]
        private Sprite              m_IconGrind;
        [SerializeField]
        private Sprite              m_IconPremium;
        [SerializeField]
        private Sprite              m_IconStamina;
        [SerializeField]
        private Sprite              m_IconKey;
        [SerializeField]
        private Sprite              m_IconNoAds;
        [SerializeField]
        private Sprite              m_IconBoost;

        [SerializeField]
        private Sprite              m_IconBoostHp;
        [SerializeField]
        private Sprite              m_IconBoostSeeker;
        [SerializeField]
        private Sprite              m_IconBoostHoover;
        [SerializeField]
        private Sprite              m_IconHeroes;
        [SerializeField]
        private Sprite              m_starterPackPicture;
        [SerializeField]
        private Sprite              m_heroesPackPicture;
        [SerializeField]
        private Sprite              m_timedLootboxPicture;
        [SerializeField]
        private Sprite              m_keysLootboxPicture;
        [SerializeField]
        private Sprite              m_premiumLootboxPicture;
        [SerializeField]
        private Sprite              m_renovationBoxPicture;
        
        /// <summary>
        /// One display row per group, holding the grouped item type and its largest member weight
        /// as a float, so the share in GetItemRarity uses float division.
        /// </summary>
        private struct LootboxItem
        {
            public LootBoxData.LootBoxItem itemType;
            public float weight;
        }
    }
}
