using System;
using CoreFramework;

namespace Goth
{
	/// <summary>
	/// Local notifications that are never shown: every request is dropped, as the name says.
	/// </summary>
	public sealed class NullNotificationService : Service, ILocalNotificationsService
	{
		public void CancelAllNotifications()
		{
		}

		public void ScheduleNotification(DateTime time, string message)
		{
		}
	}
}
