/*
 * Keeps registered IClearable objects and clears them all at once, either directly through
 * ClearData or deferred to the next ServiceUpdate after RequestClearData, so several requests in
 * one frame clear only once.
 */
using System.Collections.Generic;

namespace CoreFramework {
    public class ClearDataService : Service {
        bool m_clearRequested;

        Dictionary<string, IClearable> m_clearables = new Dictionary<string, IClearable>();

        public override void ServiceUpdate() {
            if (m_clearRequested) {
                m_clearRequested = false;
                ClearData();
            }
        }

        public void RegisterClearable(IClearable clearable) {
            // Keyed by the runtime type name, so Dictionary.Add throws if a second object of the
            // same type registers.
            string key = clearable.GetType().ToString();
            m_clearables.Add(key, clearable);
        }

        public void ClearData() {
            foreach (KeyValuePair<string, IClearable> kvp in m_clearables) {
                IClearable clearable = kvp.Value;
                clearable.ClearData();
            }
        }

        public void RequestClearData() {
            m_clearRequested = true;
        }
    }
}
