using System;
using System.Collections.Generic;

namespace CoreFramework {
    /// <summary>
    /// Posts notifications by id to the observers added for that id, at once and in the order
    /// they were added.
    /// </summary>
    public class NotificationService : Service {
        Dictionary<uint, List<Action<Notification>>> m_observers = new Dictionary<uint, List<Action<Notification>>>();

        public void PostNotification(uint id, object sender = null, Dictionary<string, object> data = null) {
            List<Action<Notification>> observers;
            if (!m_observers.TryGetValue(id, out observers)) {
                return;
            }
            Notification notification = new Notification(data);
            foreach (Action<Notification> observer in observers.ToArray()) {
                observer(notification);
            }
        }

        public void AddObserver(uint id, Action<Notification> observer) {
            List<Action<Notification>> observers;
            if (!m_observers.TryGetValue(id, out observers)) {
                observers = new List<Action<Notification>>();
                m_observers.Add(id, observers);
            }
            observers.Add(observer);
        }

        public void RemoveObserver(uint id, Action<Notification> observer) {
            List<Action<Notification>> observers;
            if (m_observers.TryGetValue(id, out observers)) {
                observers.Remove(observer);
            }
        }

        /// <summary>
        /// Removes the observer from every id it was added for.
        /// </summary>
        public void RemoveObserver(Action<Notification> observer) {
            foreach (List<Action<Notification>> observers in m_observers.Values) {
                observers.RemoveAll(o => o == observer);
            }
        }
    }
}
