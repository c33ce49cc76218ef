namespace Data
{
	/// <summary>
	/// One board. time is the goal in seconds, 0 when none was authored. Each tile is eight digits,
	/// two each for image, x, y and layer ("05120302"); image 00 is dealt at random.
	/// </summary>
	public class Level
	{
		#region Variables

		public int index;
		public int time;
		public string[] tiles;
		public LevelRecord record;
		#endregion


		#region Context

		public void SaveContext()
		{
			record.SaveContext();
		}

		internal void LoadContext(string key)
		{
			record = Record.Load<LevelRecord>(key);
		}
		#endregion
	}

	public class LevelRecord : Record
	{
		public bool isOpened;
		public int earnedStar;
		public int clearCount;

		/// <summary>
		/// Whole seconds; 0 while there is none.
		/// </summary>
		public int bestTime;
		public int continueCount;
	}
}
