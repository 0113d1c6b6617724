/*
 * Starts working only after initialisation and loading. OnCompleteInitialisation fetches
 * TimeService, gets the account from BankService and subscribes to OnAllDataLoaded; only after
 * that event does ServiceUpdate call Refill on each update. Refill reads the currency's value and
 * maximum, tops it up while infinite energy lasts, then schedules or pays out refills against
 * m_nextRefresh, saving only when that time changes. Both times are stored as round-trip "o"
 * strings, with DateTime.MinValue meaning no refill pending or no infinite energy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using CoreFramework.Json;

namespace CoreFramework {
    /// <summary>
    /// Refills a currency of a bank account one unit at a time, at a fixed rate, up to the
    /// currency's maximum; while infinite energy lasts the currency is kept full. Refill times
    /// are saved, so time spent away counts.
    /// </summary>
    public abstract class EnergyService : Service, ISavable, ISerializable {
        const bool k_encrypted = true;
        const string k_keyNextRefresh = "NextRefresh";
        const string k_keyInfiniteEnergyEnd = "InfiniteEnergyEnd";

        public BankAccount m_bankAccount;

        readonly string m_accountId;
        readonly string m_currencyId;
        readonly string m_filePath;
        TimeService m_timeService;
        /// <summary>
        /// MinValue means no refill is scheduled, either because the currency is full or because no
        /// update has checked it yet.
        /// </summary>
        DateTime m_nextRefresh = DateTime.MinValue;
        DateTime m_infiniteEnergyEnd = DateTime.MinValue;
        bool m_loaded;

        protected EnergyService(string accountId, string currencyId, string filePath) {
            m_accountId = accountId;
            m_currencyId = currencyId;
            m_filePath = filePath;
            RegisterSavable();
        }

        /// <summary>
        /// Seconds for one unit to refill.
        /// </summary>
        protected abstract int GetRefillRate();

        public override void OnCompleteInitialisation() {
            m_timeService = GlobalDirector.Service<TimeService>();
            m_bankAccount = GlobalDirector.Service<BankService>().GetAccount(m_accountId);
            GlobalDirector.Service<SaveDataService>().OnAllDataLoaded += OnAllDataLoaded;
        }

        public override void ServiceUpdate() {
            // Refill waits for OnAllDataLoaded so that it works from the loaded balance and times.
            if (m_loaded) {
                Refill();
            }
        }

        /// <summary>
        /// The time until the next unit refills; zero when the currency is full.
        /// </summary>
        public TimeSpan GetNextRefreshTime() {
            if (m_nextRefresh == DateTime.MinValue) {
                return TimeSpan.Zero;
            }
            TimeSpan remaining = m_nextRefresh - m_timeService.GetUTCNow();
            return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
        }

        /// <summary>
        /// Infinite energy from now for the given number of seconds.
        /// </summary>
        public void SetInfiniteEnergyEnd(int seconds) {
            // Replaces any earlier end time, even a later one.
            m_infiniteEnergyEnd = m_timeService.GetUTCNow().AddSeconds(seconds);
            Save();
        }

        public bool Load() {
            if (!FileSystem.DoesFileExist(m_filePath, FileSystem.Location.Persistent)) {
                return false;
            }
            Deserialize(JsonWrapper.ParseJsonFile(m_filePath, k_encrypted));
            return true;
        }

        public void Save(bool immediate = false) {
            GlobalDirector.Service<SaveDataService>().Save(m_filePath, (Dictionary<string, object>)Serialize(), immediate, k_encrypted);
        }

        public void RegisterSavable() {
            GlobalDirector.Service<SaveDataService>().RegisterSavable(this);
        }

        public void LoadDefaultData() {
            // With both times at MinValue, the first Refill below the maximum schedules a refill
            // from now.
            m_nextRefresh = DateTime.MinValue;
            m_infiniteEnergyEnd = DateTime.MinValue;
        }

        public string GetRelativeFilePath() {
            return m_filePath;
        }

        public object Serialize() {
            return new JsonDictionary {
                { k_keyNextRefresh, m_nextRefresh.ToString("o", CultureInfo.InvariantCulture) },
                { k_keyInfiniteEnergyEnd, m_infiniteEnergyEnd.ToString("o", CultureInfo.InvariantCulture) }
            };
        }

        public void Deserialize(object data) {
            Dictionary<string, object> energy = data.AsDictionary();
            m_nextRefresh = ParseTime(energy.GetValueOrAssert(k_keyNextRefresh));
            m_infiniteEnergyEnd = ParseTime(energy.GetValueOrAssert(k_keyInfiniteEnergyEnd));
        }

        public override void OnUnregister() {
            GlobalDirector.Service<SaveDataService>().OnAllDataLoaded -= OnAllDataLoaded;
            GlobalDirector.Service<SaveDataService>().UnregisterSavable(this);
        }

        void OnAllDataLoaded() {
            m_loaded = true;
        }

        void Refill() {
            CurrencyItem item;
            m_bankAccount.GetCurrencyItem(m_currencyId, out item);
            // A currency the account has never held counts as 0 of 0, so it is treated as full and
            // nothing is deposited.
            int value = item != null ? item.m_value : 0;
            int maxValue = item != null ? item.m_maxValue : 0;
            DateTime now = m_timeService.GetUTCNow();
            DateTime nextRefresh = m_nextRefresh;

            if (now < m_infiniteEnergyEnd && value < maxValue) {
                // The deposit raises OnBalanceChanged, so BankService saves the new balance.
                m_bankAccount.Deposit(m_currencyId, maxValue - value);
                value = maxValue;
            }

            if (value >= maxValue) {
                // A full currency cancels the schedule; the timer starts again on the first update
                // after a unit is spent.
                nextRefresh = DateTime.MinValue;
            } else if (nextRefresh == DateTime.MinValue) {
                // The first update below the maximum only schedules a refill and deposits nothing.
                nextRefresh = now.AddSeconds(GetRefillRate());
            } else if (now >= nextRefresh) {
                // The refill due at nextRefresh plus one per whole rate period since then, capped
                // at the missing units. Example: rate 60, value 2, max 10, due 10:00:00, now
                // 10:02:30 gives 1 + 150/60 = 3 refills.
                int refills = Math.Min(maxValue - value, 1 + (int)((now - nextRefresh).TotalSeconds / GetRefillRate()));
                m_bankAccount.Deposit(m_currencyId, refills);
                // In that example the next time becomes 10:03:00. It advances from the scheduled
                // time rather than from now, so the 30 seconds already elapsed count toward the
                // next unit.
                nextRefresh = value + refills >= maxValue ? DateTime.MinValue : nextRefresh.AddSeconds(refills * GetRefillRate());
            }

            // Saving only on change avoids a save on every update.
            if (nextRefresh != m_nextRefresh) {
                m_nextRefresh = nextRefresh;
                Save();
            }
        }

        static DateTime ParseTime(object value) {
            // RoundtripKind restores the DateTime Kind written by the "o" format, so saved UTC
            // times come back as UTC.
            return DateTime.Parse(value.AsString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        }
    }
}
