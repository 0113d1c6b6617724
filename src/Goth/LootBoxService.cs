/*
 * Grants randomized loot box rewards and tracks the cooldown of the timed box. Each Reward method
 * fetches a LootBoxData entry by key from the metadata loader, draws one item, deposits it through
 * RewardLootBoxItem, shows it in a dialog and logs analytics. The timed box starts a regeneration
 * window whose end time is checked in ServiceUpdate and persisted through Serialize and
 * Deserialize into an encrypted save file. Service references are resolved in
 * OnCompleteInitialisation, and Initialise runs once when SaveDataService reports all data loaded.
 * Tuning values (regen period, box costs) come from a Resources JSON asset that Load reads after
 * the save file.
 */
namespace Goth
{
    using CoreFramework;
    using CoreFramework.Json;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using UnityEngine;

    public sealed class LootBoxService : Service, ISavable, ISerializable
    {
        /// <summary>
        /// Metadata keys for the renovation boxes, chosen by floor in GetFloorDependantBox; the
        /// floor one box is also the one RewardTutorialLootBox grants.
        /// </summary>
        private const string k_keyLootBoxRestorationFloorOne = "LootBoxRestorationFloorOne";
        private const string k_keyLootBoxRestorationFloorTwo = "LootBoxRestorationFloorTwo";
        private const string k_keyLootBoxRestorationFloorThree = "LootBoxRestorationFloorThree";

        /// <summary>
        /// Used for floor four and for any floor number other than 1, 2 or 3, including zero or
        /// negative values.
        /// </summary>
        public const string k_keyLootBoxRestorationFloorAbove = "LootBoxRestorationFloorFour+";

        private const string k_keyLootBoxTutorial = "LootBoxTutorial";
        public const string k_keyLootBoxTimed = "LootBoxTimed";
        public const string k_keyLootBoxKey = "LootBoxKeys";
        public const string k_keyLootBoxPremium = "LootBoxPremium";

        public const string k_keyDailyReward = "DailyReward";

        /// <summary>
        /// Save file in persistent storage; it holds only the regenerating flag and the
        /// regeneration end time.
        /// </summary>
        private const string k_filePathSaveData = "LootBoxData.json";
        /// <summary>
        /// Resources path, without extension, of the JSON asset that supplies RegenPeriod,
        /// PremiumBoxCost and KeyBoxCost.
        /// </summary>
        private const string k_filePathServiceData = "Metadata/LootBoxServiceData";

        private const string k_keyRegenerating = "RegeneratingTimedLootBox";
        private const string k_keyKeyBoxCost = "KeyBoxCost";
        private const string k_keyPremiumBoxCost = "PremiumBoxCost";
        /// <summary>
        /// Save key for m_timeRegenEnd; the value stored under it is the end of the regeneration
        /// window.
        /// </summary>
        private const string k_keyTimeRegenEndTime = "TimeRegenStarted";
        private const string k_keyRegenPeriod = "RegenPeriod";

        /// <summary>
        /// Fallbacks for LoadServiceData: the regen period is in seconds, and the two costs also
        /// fill in when only their own keys are absent.
        /// </summary>
        private const int k_defaultRegenPeriod = 60;
        private const int k_defaultPremiumCost = 5;
        private const int k_defaultKeyCost = 1;

        /// <summary>
        /// Passed to both the JSON parse in Load and the save call, so the file is read with the
        /// same setting it was written with.
        /// </summary>
        private const bool k_encrypted = true;

        /// <summary>
        /// True while the timed box is cooling down; set by RewardTimedLootBox, cleared by
        /// ServiceUpdate once UTC now reaches m_timeRegenEnd, and persisted in the save file.
        /// </summary>
        private bool m_regenerating = false;

        private DateTime m_timeRegenEnd = DateTime.MinValue;
        /// <summary>
        /// Holds TimeSpan.MinValue until LoadServiceData sets it; Load always calls
        /// LoadServiceData, whether or not a save file exists.
        /// </summary>
        private TimeSpan m_regenPeriod = TimeSpan.MinValue;

        private LootBoxDataLoader m_dataLoader = null;
        private BankService m_bankService = null;
        private GothDialogService m_dialogService = null;
        private SaveDataService m_saveDataService = null;
        private TimeService m_timeService = null;
        private AnalyticsService m_analyticsService = null;

        /// <summary>
        /// Static; overwritten with the floor of the room most recently passed to
        /// GetFloorDependantBox, whether that floor is higher or lower than before.
        /// </summary>
        public static int currentHighestFloor;

        /// <summary>
        /// Set only by LoadServiceData; reported as the amount spent in the premium and key box
        /// analytics records.
        /// </summary>
        public int m_premiumCost { get; private set; }
        public int m_keyCost { get; private set; }

        /// <summary>
        /// Limits RewardDaily to one dialog per service instance; it is not part of the saved data,
        /// so a new instance starts with it false.
        /// </summary>
        private bool m_dailyRewardPushed = false;

        public LootBoxService()
        {
            // Registration happens during construction, so SaveDataService must already be
            // reachable through GlobalDirector at that point.
            RegisterSavable();
        }

        public override void OnCompleteInitialisation()
        {
            // The as cast yields null if the loader is not a LootBoxDataLoader, and every Reward
            // method dereferences m_dataLoader.
            m_dataLoader = GlobalDirector.Service<MetadataService>().GetLoader<LootBoxData>() as LootBoxDataLoader;
            m_dialogService = GlobalDirector.Service<DialogService>() as GothDialogService;
            m_bankService = GlobalDirector.Service<BankService>();
            m_timeService = GlobalDirector.Service<TimeService>();
            m_saveDataService = GlobalDirector.Service<SaveDataService>();
            // Initialise needs the restored save state, so it waits for this event and
            // unsubscribes itself on its first call.
            m_saveDataService.OnAllDataLoaded += Initialise;
            m_analyticsService = GlobalDirector.Service<AnalyticsService>();
        }

        public override void ServiceUpdate()
        {
            if (m_regenerating)
            {
                // Clears the flag on the first update where UTC now reaches the end time; with a
                // 60 second period started at 12:00:00, the box is ready from 12:01:00.
                m_regenerating = m_timeService.GetUTCNow() < m_timeRegenEnd;
            }
            base.ServiceUpdate();
        }

        /// <summary>
        /// Grants the renovation box for a room: the floor picks the box, the drawn item is
        /// deposited before the dialog is pushed, and the room is then marked as having no box.
        /// </summary>
        public void RewardRenovationLootBox(HotelRoomView roomView, HotelView hotelView, Action onDismiss = null)
        {
            LootBoxData data = GetFloorDependantBox(hotelView, roomView);

            LootBoxContentsData item = data.GetRandomizedItem();

            RewardLootBoxItem(item);

            m_dialogService.PushLootBoxDialog(data, item, onDismiss);
            // Clearing the room's flag and saving hotel data at once persists that this room's box
            // has been taken.
            roomView.m_roomData.m_lootBoxAvailable = 0;
            GlobalDirector.Service<HotelDataService>().Save();

            LogAchievementEvent(item, roomView.m_roomNumber);
        }

        /// <summary>
        /// Builds the analytics payload for a renovation or tutorial box: Grind and Premium are
        /// reported as virtual currencies, every other type as a transaction item, with the three
        /// character types given the category Character.
        /// </summary>
        private void LogAchievementEvent(LootBoxContentsData rewardItem, int roomNumber)
        {
            List<object> itemProducts = new List<object>();
            List<object> virtualCurrencyProducts = new List<object>();

            switch (rewardItem.m_itemType)
            {
                case LootBoxData.LootBoxItem.Grind:
                    virtualCurrencyProducts.Add(AnalyticsUtils.CreateVirtualCurrencyItem("softcurrency", "GRIND",
                        rewardItem.m_count));
                    break;

                case LootBoxData.LootBoxItem.Premium:
                    virtualCurrencyProducts.Add(AnalyticsUtils.CreateVirtualCurrencyItem("hardcurrency", "PREMIUM",
                        rewardItem.m_count));
                    break;

                default:
                    string itemName = AnalyticsUtils.GetItemName(rewardItem.m_itemType, rewardItem.m_count);
                    string itemCategory = itemName;

                    if (rewardItem.m_itemType == LootBoxData.LootBoxItem.CharacterHank
                        || rewardItem.m_itemType == LootBoxData.LootBoxItem.CharacterPedro
                        || rewardItem.m_itemType == LootBoxData.LootBoxItem.CharacterWendy)
                    {
                        itemCategory = "Character";
                    }

                    itemProducts.Add(AnalyticsUtils.CreateTransactionItem(itemName, itemCategory, rewardItem.m_count));
                    break;
            }

            JsonDictionary rewardProducts = new JsonDictionary
            {
                {"rewardName", "hotelRenovationLootBox"},
                {
                    "rewardProducts", new JsonDictionary
                    {
                        {"items", itemProducts},
                        {"virtualCurrencies", virtualCurrencyProducts}
                    }
                }
            };

            JsonDictionary reward = new JsonDictionary
            {
                {"reward", rewardProducts}
            };

            // The room number becomes the achievement ID, so room 12 is reported as room_12.
            m_analyticsService.LogParameter("achievementID", string.Format("room_{0}", roomNumber));
            m_analyticsService.LogParameter("achievementName", "hotelRenovationLootBox");
            m_analyticsService.LogParameter("missionID", "NA");
            m_analyticsService.LogParameter("missionName", "hotelRenovationLootBox");
            m_analyticsService.LogParameter("impressionTrigger", "click");
            m_analyticsService.LogParameter("locationSource", "hotelRenovationLootBox");
            m_analyticsService.LogEvent("achievement", reward, false);
        }

        /// <summary>
        /// Always uses the floor one box and reports room 1 to analytics; unlike the renovation
        /// path it changes no room data.
        /// </summary>
        public void RewardTutorialLootBox()
        {
            LootBoxData data = m_dataLoader.GetItem(k_keyLootBoxRestorationFloorOne);
            LootBoxContentsData item = data.GetRandomizedItem();
            RewardLootBoxItem( item );

            m_dialogService.PushLootBoxDialog(data, item);

            LogAchievementEvent(item, 1);
        }

        /// <summary>
        /// Grants the timed box and logs it as an adLootbox trade, then starts the cooldown and
        /// saves so the end time is kept across restarts.
        /// </summary>
        public void RewardTimedLootBox()
        {
            LootBoxData data = m_dataLoader.GetItem(k_keyLootBoxTimed);
            LootBoxContentsData item = data.GetRandomizedItem();
            RewardLootBoxItem(item);

            m_analyticsService.LogParameter("impressionTrigger", "click");
            m_analyticsService.LogParameter("missionName", "lootBox");

            string transactionContext = "collect";
            string transactionProductId = "adLootbox";

            Dictionary <string, object> customData = new Dictionary<string, object>();
            Dictionary<string, object> orderInfo = new Dictionary<string, object>()
            {
                {
                    "items", new List<object>()
                    {
                        AnalyticsUtils.CreateTransactionItem(AnalyticsUtils.GetItemName(item.m_itemType, item.m_count),
                        transactionProductId, item.m_count)
                    }
                }
            };

            m_analyticsService.LogTransaction(transactionContext, orderInfo, customData,
                null, "TRADE");

            m_dialogService.PushLootBoxDialog(data, item);
            m_regenerating = true;
            // The end time is an absolute UTC instant, so the cooldown keeps running while the app
            // is closed; this relies on LoadServiceData having set m_regenPeriod.
            m_timeRegenEnd = m_timeService.GetUTCNow() + m_regenPeriod;
            Save();
        }

        /// <summary>
        /// Every call deposits a reward and saves, but only the first call on this instance pushes
        /// the dialog.
        /// </summary>
        public void RewardDaily()
        {
            LootBoxData data = m_dataLoader.GetItem(k_keyDailyReward);
            LootBoxContentsData item = data.GetRandomizedItem();
            RewardLootBoxItem( item );

            if(!m_dailyRewardPushed)
            {
                m_dailyRewardPushed = true;
                m_dialogService.PushLootBoxDialog(data, item);
            }

            Save();
        }

        /// <summary>
        /// A non-zero balance under the character's name in DefaultPlayerBank counts as unlocked; a
        /// zero balance means locked.
        /// </summary>
        bool IsCharacterAlreadyUnlocked( PlayerType playerType )
        {
            if( m_bankService.GetBalance( playerType.ToString(), "DefaultPlayerBank" ) == 0 )
            {
                return false;
            }
            return true;

        }

        PlayerType GetRandomPlayerType()
        {
            // Maps the drawn number to a character; a value that matches no branch logs an error
            // and returns PlayerType.None.
            int rand = UnityEngine.Random.Range( 2, 4 );

            if( rand == 2 )
            {
                return PlayerType.Hank;
            }
            else if( rand == 3 )
            {
                return PlayerType.Wendy;
            }
            else if( rand == 4)
            {
                return PlayerType.Pedro;
            }

            Debug.LogError( "No character type returned!" );

            return PlayerType.None;
        }

        /// <summary>
        /// Picks the renovation box by the room's floor: floors 1, 2 and 3 have their own boxes,
        /// and every other floor number shares the FloorFour+ box.
        /// </summary>
        public LootBoxData GetFloorDependantBox( HotelView hotelView, HotelRoomView roomView )
        {
            int floorNum = roomView.m_floorView.m_floorNumber;

            currentHighestFloor = floorNum;

            if( floorNum == 1 )
            {
                return m_dataLoader.GetItem( k_keyLootBoxRestorationFloorOne );
            }
            else if( floorNum == 2 )
            {
                return m_dataLoader.GetItem( k_keyLootBoxRestorationFloorTwo );
            }
            else if( floorNum == 3 )
            {
                return m_dataLoader.GetItem( k_keyLootBoxRestorationFloorThree );
            }
            else
            {
                return m_dataLoader.GetItem( k_keyLootBoxRestorationFloorAbove );
            }
        }

        /// <summary>
        /// Grants a box opened with keys; m_keyCost is reported as the key currency spent, and this
        /// method makes no bank withdrawal itself.
        /// </summary>
        public void RewardKeyLootBox()
        {
            LootBoxData data = m_dataLoader.GetItem(k_keyLootBoxKey);
            LootBoxContentsData item = data.GetRandomizedItem();
            RewardLootBoxItem(item);

            m_analyticsService.LogParameter("impressionTrigger", "click");
            m_analyticsService.LogParameter("missionName", "lootBox");

            string transactionContext = "keyLootbox";

            // custom data
            Dictionary<string, object> customData = new Dictionary<string, object>()
            {
                {
                    "virtualCurrencies", new List<object>()
                    {
                        AnalyticsUtils.CreateVirtualCurrencyItem("key","PREMIUM_GRIND", m_keyCost)
                    }
                }
            };

            // order info
            Dictionary<string, object> orderInfo = new Dictionary<string, object>()
            {
                {
                    "items", new List<object>()
                    {
                        AnalyticsUtils.CreateTransactionItem(AnalyticsUtils.GetItemName(item.m_itemType, item.m_count),
                        transactionContext, item.m_count)
                    }
                }
            };

            // The transaction context is use, and the box's context string is the item's product
            // ID.
            m_analyticsService.LogTransaction("use", orderInfo, customData,
                null, "TRADE");

            m_dialogService.PushLootBoxDialog(data, item);
        }

        /// <summary>
        /// Grants a box bought with premium currency; m_premiumCost is reported as the hard
        /// currency spent, and this method makes no bank withdrawal itself.
        /// </summary>
        public void RewardPremiumLootBox()
        {
            LootBoxData data = m_dataLoader.GetItem(k_keyLootBoxPremium);
            LootBoxContentsData item = data.GetRandomizedItem();
            RewardLootBoxItem(item);

            m_analyticsService.LogParameter("impressionTrigger", "click");
            m_analyticsService.LogParameter("missionName", "lootBox");

            string transactionContext = "premiumLootbox";

            Dictionary<string, object> customData = new Dictionary<string, object>()
            {
                {
                    "virtualCurrencies", new List<object>()
                    {
                        AnalyticsUtils.CreateVirtualCurrencyItem("hardcurrency","PREMIUM", m_premiumCost)
                    }
                }
            };

            // order info
            Dictionary<string, object> orderInfo = new Dictionary<string, object>()
            {
                {
                    "items", new List<object>()
                    {
                        AnalyticsUtils.CreateTransactionItem(AnalyticsUtils.GetItemName(item.m_itemType, item.m_count),
                        transactionContext, item.m_count)
                    }
                }
            };

            m_analyticsService.LogTransaction("use", orderInfo, customData,
                null, "TRADE");

            m_dialogService.PushLootBoxDialog(data, item);
        }

        public bool IsTimeBoxReady()
        {
            return !m_regenerating;
        }

        /// <summary>
        /// Remaining cooldown, or zero when ready; the clamp covers frames between the end time
        /// passing and ServiceUpdate clearing the flag. With an end of 12:01:00 and now at 12:00:45
        /// it returns 15 seconds.
        /// </summary>
        public TimeSpan GetNextRefreshTime()
        {
            TimeSpan result = TimeSpan.Zero;

            if (m_regenerating)
            {
                result = m_timeRegenEnd - m_timeService.GetUTCNow();

                if (result < TimeSpan.Zero)
                {
                    result = TimeSpan.Zero;
                }
            }

            return result;
        }

        /// <summary>
        /// Restores the saved cooldown if the file exists, then always loads the tuning data;
        /// returns whether a save file was read.
        /// </summary>
        public bool Load()
        {
            bool status = false;

            if (FileSystem.DoesFileExist(k_filePathSaveData, FileSystem.Location.Persistent))
            {
                Dictionary<string, object> saveData = JsonWrapper.ParseJsonFile(k_filePathSaveData, k_encrypted);
                Deserialize(saveData);
                status = true;
            }

            LoadServiceData();

            return status;
        }

        /// <summary>
        /// Hands the current cooldown state to SaveDataService; immediate is passed through
        /// unchanged.
        /// </summary>
        public void Save(bool immediate = false)
        {
            Dictionary<string, object> toSave = (Dictionary<string, object>)Serialize();
            GlobalDirector.Service<SaveDataService>().Save(k_filePathSaveData, toSave, immediate, k_encrypted);
        }

        public void RegisterSavable()
        {
            GlobalDirector.Service<SaveDataService>().RegisterSavable(this);
        }

        public void LoadDefaultData()
        {
        }

        public string GetRelativeFilePath()
        {
            return k_filePathSaveData;
        }

        /// <summary>
        /// RoundtripKind writes the time in ISO 8601 form with its DateTimeKind, so Deserialize
        /// gets back the same instant and kind.
        /// </summary>
        public object Serialize()
        {
            return new JsonDictionary
            {
                {k_keyRegenerating, m_regenerating},
                {k_keyTimeRegenEndTime, XmlConvert.ToString(m_timeRegenEnd, XmlDateTimeSerializationMode.RoundtripKind)}
            };
        }

        /// <summary>
        /// Both keys are read with GetValueOrAssert, so the save data is expected to contain
        /// everything Serialize writes.
        /// </summary>
        public void Deserialize(object data)
        {
            Dictionary<string, object> saveData = JsonWrapper.AsDictionary(data);

            m_regenerating = JsonWrapper.AsBool(JsonWrapper.GetValueOrAssert(saveData, k_keyRegenerating));
            m_timeRegenEnd =
                XmlConvert.ToDateTime(JsonWrapper.AsString(JsonWrapper.GetValueOrAssert(saveData, k_keyTimeRegenEndTime)),
                    XmlDateTimeSerializationMode.RoundtripKind);
        }

        /// <summary>
        /// If no cooldown was restored, the end time is set to now, so it holds a current value
        /// rather than DateTime.MinValue.
        /// </summary>
        private void Initialise()
        {
            m_saveDataService.OnAllDataLoaded -= Initialise;

            if (!m_regenerating)
            {
                m_timeRegenEnd = m_timeService.GetUTCNow();
            }
        }

        /// <summary>
        /// Deposits the item into DefaultPlayerBank under a currency name for each type; boosts use
        /// the BoostType name, and InfiniteEnergy passes m_count to EnergyService instead of the
        /// bank.
        /// </summary>
        public void RewardLootBoxItem(LootBoxContentsData item)
        {
            BankAccount playerAccount = m_bankService.GetAccount("DefaultPlayerBank");
            switch (item.m_itemType)
            {
                case LootBoxData.LootBoxItem.Grind:
                    playerAccount.Deposit("Grind", item.m_count);
                    break;

                case LootBoxData.LootBoxItem.Premium:
                    playerAccount.Deposit("Premium", item.m_count);
                    break;

                case LootBoxData.LootBoxItem.BoostHealth:
                    playerAccount.Deposit(BoostType.HP.ToString(), item.m_count);
                    break;

                case LootBoxData.LootBoxItem.BoostHoover:
                    playerAccount.Deposit(BoostType.Hoover.ToString(), item.m_count);
                    break;

                case LootBoxData.LootBoxItem.BoostSeeker:
                    playerAccount.Deposit(BoostType.Seeker.ToString(), item.m_count);
                    break;

                case LootBoxData.LootBoxItem.Energy:
                    playerAccount.Deposit("Energy", item.m_count);
                    break;

                case LootBoxData.LootBoxItem.InfiniteEnergy:
                    EnergyService energyService = GlobalDirector.Service<EnergyService>();
                    energyService.SetInfiniteEnergyEnd(item.m_count);
                    break;

                case LootBoxData.LootBoxItem.Key:
                    playerAccount.Deposit("LootBoxKey", item.m_count);
                    break;

                case LootBoxData.LootBoxItem.CharacterWendy:
                    Debug.Log( "WENDY CHOP" );
                    // When the drawn character is already owned, the other two are checked in
                    // turn, and only when all three are owned are 10 Premium deposited; Pedro and
                    // Hank below follow the same pattern.
                    if( IsCharacterAlreadyUnlocked( PlayerType.Wendy ) )
                    {
                        if( !IsCharacterAlreadyUnlocked( PlayerType.Hank ) )
                        {
                            Debug.Log( "HANK SECOND CHOP" );
                        }
                        else if( !IsCharacterAlreadyUnlocked( PlayerType.Pedro ) )
                        {
                            Debug.Log( "PEDRO SECOND CHOP" );
                        }
                        else
                        {
                            playerAccount.Deposit( "Premium", 10 );
                        }

                    }
                    break;

                case LootBoxData.LootBoxItem.CharacterPedro:
                    Debug.Log( "PEDRO CHOP" );
                    if( IsCharacterAlreadyUnlocked( PlayerType.Pedro ) )
                    {
                        if( !IsCharacterAlreadyUnlocked( PlayerType.Wendy ) )
                        {
                            Debug.Log( "WENDY SECOND CHOP" );
                        }
                        else if( !IsCharacterAlreadyUnlocked( PlayerType.Hank ) )
                        {
                            Debug.Log( "HANK SECOND CHOP" );
                        }
                        else
                        {
                            playerAccount.Deposit( "Premium", 10 );
                        }
                    }
                    break;

                case LootBoxData.LootBoxItem.CharacterHank:
                    Debug.Log( "HANK CHOP" );
                    if( IsCharacterAlreadyUnlocked( PlayerType.Hank ) )
                    {
                        if( !IsCharacterAlreadyUnlocked( PlayerType.Wendy ) )
                        {
                            Debug.Log( "WENDY SECOND CHOP" );
                        }
                        else if( !IsCharacterAlreadyUnlocked( PlayerType.Pedro ) )
                        {
                            Debug.Log( "PEDRO SECOND CHOP" );
                        }
                        else
                        {
                            playerAccount.Deposit( "Premium", 10 );
                        }
                    }
                    break;

                default:
                    Debug.LogErrorFormat("Unhandled loot box reward item: {0}", item.m_itemType);
                    break;
            }
        }

        /// <summary>
        /// RegenPeriod is required and read as seconds, so 3600 gives one hour; the costs fall back
        /// to 5 and 1 when their keys are missing, and all three fall back when the asset itself is
        /// missing.
        /// </summary>
        private void LoadServiceData()
        {
            TextAsset jsonFile = Resources.Load(k_filePathServiceData) as TextAsset;

            if (jsonFile == null)
            {
                Debug.LogErrorFormat("Failed to load LootBoxService data from '{0}'", k_filePathServiceData);
                m_regenPeriod = new TimeSpan(0, 0, k_defaultRegenPeriod);
                m_premiumCost = k_defaultPremiumCost;
                m_keyCost = k_defaultKeyCost;
            }
            else
            {
                object jsonObj = JsonWrapper.ParseJsonFromTextAsset(jsonFile);
                Dictionary<string, object> jsonDict = JsonWrapper.AsDictionary(jsonObj);
                int periodSeconds = JsonWrapper.AsInt(JsonWrapper.GetValueOrAssert(jsonDict, k_keyRegenPeriod));
                m_regenPeriod = new TimeSpan(0, 0, periodSeconds);
                m_premiumCost = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(jsonDict, k_keyPremiumBoxCost, k_defaultPremiumCost));
                m_keyCost = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(jsonDict, k_keyKeyBoxCost, k_defaultKeyCost));
            }
        }
    }
}
