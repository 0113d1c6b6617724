using System.Collections.Generic;

namespace CoreFramework {
    /// <summary>
    /// What the NotificationService hands its observers: the data posted (empty when none was
    /// given).
    /// </summary>
    public sealed class Notification {
        public readonly Dictionary<string, object> m_data;

        public Notification(Dictionary<string, object> data) {
            m_data = data ?? new Dictionary<string, object>();
        }
    }
}
