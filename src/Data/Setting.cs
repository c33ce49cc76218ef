namespace Data
{
	/// <summary>
	/// The player's switches; a new player has all of them on.
	/// </summary>
	public class Setting
	{
		public bool isMusicOn = true;
		public bool isSoundOn = true;
		public bool isNotificationOn = true;
		public bool isAutoZoomOn = true;
		public bool isFreeTileHightlightOn = true;
		public bool isShowTimeOn = true;
		public bool isShowGoalsOn = true;
		public bool isShowLeftMatchOn = true;
	}
}
