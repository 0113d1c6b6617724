using System;

namespace CoreFramework {
    /// <summary>
    /// Notifications that the device shows while the game is in the background.
    /// </summary>
    public interface ILocalNotificationsService {
        void CancelAllNotifications();

        void ScheduleNotification(DateTime time, string message);
    }
}
