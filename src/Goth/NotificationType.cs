namespace Goth
{
	/// <summary>
	/// NotificationService ids of the hotel tutorial and the pop-ups. The tutorial's commands post
	/// the k_tutorialReveal/Focus ones and wait for the ones the hotel posts back. HotelCameraController
	/// posts the raw ids 1003 and 1004, kept clear of these.
	/// </summary>
	public static class NotificationType
	{
		// Posted by the tutorial to the hotel.
		public const uint k_tutorialStart = 2001;
		public const uint k_tutorialFocusRoomOne = 2002;
		public const uint k_tutorialRevealDecorateButton = 2003;
		public const uint k_tutorialRevealDecorCatalog = 2004;
		public const uint k_tutorialRevealMenuIcon = 2005;
		public const uint k_tutorialRevealDecorProgress = 2006;
		public const uint k_tutorialRevealRushRenovation = 2007;
		public const uint k_tutorialRevealPaintCatalog = 2008;
		public const uint k_tutorialFocusHotel = 2009;
		public const uint k_tutorialComplete = 2010;

		// Posted by the hotel to the tutorial.
		public const uint k_tutorialClickedRoomOne = 2011;
		public const uint k_tutorialFocusedRoomOne = 2012;
		public const uint k_tutorialTapDecoratingButton = 2013;
		public const uint k_tutorialPurchaseItem = 2014;
		public const uint k_tutorialPurchaseItemClicked = 2015;
		public const uint k_tutorialFocusedHotelHome = 2016;

		// Posted when a reward pop-up has closed.
		public const uint PopUpClosed = 2100;
	}
}
