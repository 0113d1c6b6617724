namespace Goth
{
	/// <summary>
	/// NotificationService ids posted by the level. They are kept clear of NotificationType's ids
	/// and of the raw ids 1003 and 1004 that the hotel camera posts.
	/// </summary>
	public static class NotificationID
	{
		public const uint DEATH_SCREEN_SHOWN = 3001;
	}
}
