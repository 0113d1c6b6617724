using System;
using System.Collections.Generic;

using CoreFramework.Json;

namespace CoreFramework {
    /// <summary>
    /// Balances by currency id; a currency the account has never held has a balance of 0.
    /// </summary>
    public sealed class BankAccount : ISerializable {
        Dictionary<string, CurrencyItem> m_currencies = new Dictionary<string, CurrencyItem>();

        /// <summary>
        /// Raised after every deposit or withdrawal.
        /// </summary>
        public event Action OnBalanceChanged;

        public int GetBalance(string currencyId) {
            CurrencyItem item;
            return m_currencies.TryGetValue(currencyId, out item) ? item.m_value : 0;
        }

        public bool CanAfford(string currencyId, int amount) {
            return GetBalance(currencyId) >= amount;
        }

        public void Deposit(string currencyId, int amount) {
            CurrencyItem item;
            if (!m_currencies.TryGetValue(currencyId, out item)) {
                item = new CurrencyItem();
                m_currencies.Add(currencyId, item);
            }
            item.m_value += amount;
            OnBalanceChanged.SafeInvoke();
        }

        /// <summary>
        /// Takes the amount if the account can afford it; answers whether it did.
        /// </summary>
        public bool Withdraw(string currencyId, int amount) {
            if (!CanAfford(currencyId, amount)) {
                return false;
            }
            CurrencyItem item;
            if (m_currencies.TryGetValue(currencyId, out item)) {
                item.m_value -= amount;
            }
            OnBalanceChanged.SafeInvoke();
            return true;
        }

        public bool GetCurrencyItem(string currencyId, out CurrencyItem item) {
            return m_currencies.TryGetValue(currencyId, out item);
        }

        public object Serialize() {
            JsonDictionary data = new JsonDictionary();
            foreach (KeyValuePair<string, CurrencyItem> currency in m_currencies) {
                data.Add(currency.Key, currency.Value.Serialize());
            }
            return data;
        }

        /// <summary>
        /// Replaces every balance with the data's.
        /// </summary>
        public void Deserialize(object data) {
            m_currencies.Clear();
            foreach (KeyValuePair<string, object> currency in data.AsDictionary()) {
                CurrencyItem item = new CurrencyItem();
                item.Deserialize(currency.Value);
                m_currencies.Add(currency.Key, item);
            }
        }
    }
}
