using System;
using System.Collections.Generic;

using CoreFramework.Json;
using UnityEngine;

namespace CoreFramework {
    /// <summary>
    /// Loads every registered savable and writes save files under the persistent data path. A
    /// save that is not immediate is written on the next service update, so that several saves of
    /// one file in a frame write it once.
    /// </summary>
    public class SaveDataService : Service {
        struct PendingSave {
            public string m_text;
            public bool m_encrypted;
        }

        List<ISavable> m_savables = new List<ISavable>();
        Dictionary<string, PendingSave> m_pendingSaves = new Dictionary<string, PendingSave>();

        /// <summary>
        /// Raised once every savable has loaded its save file or taken its default data.
        /// </summary>
        public event Action OnAllDataLoaded;

        public void RegisterSavable(ISavable savable) {
            if (!m_savables.Contains(savable)) {
                m_savables.Add(savable);
            }
        }

        public void UnregisterSavable(ISavable savable) {
            m_savables.Remove(savable);
        }

        public void Save(string relativePath, Dictionary<string, object> data, bool immediate, bool encrypted) {
            PendingSave save = new PendingSave { m_text = JsonWrapper.Serialize(data), m_encrypted = encrypted };
            if (immediate) {
                m_pendingSaves.Remove(relativePath);
                Write(relativePath, save);
            } else {
                m_pendingSaves[relativePath] = save;
            }
        }

        /// <summary>
        /// A savable with no save file takes its default data, which is saved at once so that the
        /// next start loads it.
        /// </summary>
        public void LoadData() {
            foreach (ISavable savable in m_savables.ToArray()) {
                if (savable.Load()) {
                    Debug.LogFormat("SaveDataService : loaded {0}", savable.GetRelativeFilePath());
                } else {
                    Debug.LogFormat("SaveDataService : no {0} yet, default data taken", savable.GetRelativeFilePath());
                    savable.LoadDefaultData();
                    savable.Save(true);
                }
            }
            OnAllDataLoaded.SafeInvoke();
        }

        public override void ServiceUpdate() {
            WritePendingSaves();
        }

        public override void OnApplicationPause() {
            WritePendingSaves();
        }

        public override void OnUnregister() {
            WritePendingSaves();
        }

        void WritePendingSaves() {
            foreach (KeyValuePair<string, PendingSave> save in m_pendingSaves) {
                Write(save.Key, save.Value);
            }
            m_pendingSaves.Clear();
        }

        static void Write(string relativePath, PendingSave save) {
            FileSystem.WriteText(relativePath, save.m_text, FileSystem.Location.Persistent, save.m_encrypted);
        }
    }
}
