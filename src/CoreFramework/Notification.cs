using System.Collections.Generic;

namespace CoreFramework {
    /// <summary>
    /// What the NotificationService hands its observers: the id posted, who posted it and its
    /// data (empty when none was given).
    /// </summary>
    public sealed class Notification {
        public readonly uint m_id;
        public readonly object m_sender;
        public readonly Dictionary<string, object> m_data;

        public Notification(uint id, object sender, Dictionary<string, object> data) {
            m_id = id;
            m_sender = sender;
            m_data = data ?? new Dictionary<string, object>();
        }
    }
}
