/*
 * Keeps one BankAccount per id, created on first request and subscribed so that any deposit or
 * withdrawal leads to a save through SaveDataService. The service registers itself as a savable in
 * its constructor and unregisters in OnUnregister. Load reads the encrypted file only when it
 * exists; otherwise LoadDefaultData fills the accounts from a text resource. Both paths go through
 * Deserialize, which merges into the existing accounts instead of replacing the dictionary.
 */
using System.Collections.Generic;

using CoreFramework.Json;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// The player's bank accounts by id, saved whenever a balance changes. An account asked for
    /// before the save data loads is the same object that the save data fills.
    /// </summary>
    public abstract class BankService : Service, ISavable, ISerializable {
        /// <summary>
        /// Used both to parse the file and to save it, so the file is read with the same encryption
        /// it is written with.
        /// </summary>
        const bool k_encrypted = true;

        readonly string m_filePath;
        readonly string m_defaultDataPath;
        Dictionary<string, BankAccount> m_accounts = new Dictionary<string, BankAccount>();

        protected BankService(string filePath, string defaultDataPath) {
            m_filePath = filePath;
            m_defaultDataPath = defaultDataPath;
            RegisterSavable();
        }

        public BankAccount GetAccount(string accountId) {
            BankAccount account;
            if (!m_accounts.TryGetValue(accountId, out account)) {
                account = new BankAccount();
                // This is the only place an account gets the handler, so every account held here
                // saves on each balance change.
                account.OnBalanceChanged += OnBalanceChanged;
                m_accounts.Add(accountId, account);
            }
            return account;
        }

        public int GetBalance(string currencyId, string accountId) {
            return GetAccount(accountId).GetBalance(currencyId);
        }

        public bool Load() {
            if (!FileSystem.DoesFileExist(m_filePath, FileSystem.Location.Persistent)) {
                return false;
            }
            // Only accounts named in the file are touched; any other account keeps its current
            // balances.
            Deserialize(JsonWrapper.ParseJsonFile(m_filePath, k_encrypted));
            return true;
        }

        public void Save(bool immediate = false) {
            // Passes the JsonDictionary built by Serialize, with the default deferred save unless
            // immediate is asked for.
            GlobalDirector.Service<SaveDataService>().Save(m_filePath, (Dictionary<string, object>)Serialize(), immediate, k_encrypted);
        }

        public void RegisterSavable() {
            GlobalDirector.Service<SaveDataService>().RegisterSavable(this);
        }

        public void LoadDefaultData() {
            Deserialize(JsonWrapper.ParseJsonFromTextAsset(Resources.Load<TextAsset>(m_defaultDataPath)));
        }

        public string GetRelativeFilePath() {
            return m_filePath;
        }

        public object Serialize() {
            JsonDictionary data = new JsonDictionary();
            foreach (KeyValuePair<string, BankAccount> account in m_accounts) {
                data.Add(account.Key, account.Value.Serialize());
            }
            return data;
        }

        public void Deserialize(object data) {
            foreach (KeyValuePair<string, object> account in data.AsDictionary()) {
                // Going through GetAccount reuses an existing account object and its save handler;
                // each account's own Deserialize then clears and refills its currencies.
                GetAccount(account.Key).Deserialize(account.Value);
            }
        }

        public override void OnUnregister() {
            GlobalDirector.Service<SaveDataService>().UnregisterSavable(this);
        }

        void OnBalanceChanged() {
            // Uses the default, non-immediate save for every balance change.
            Save();
        }
    }
}
