namespace Data
{
	/// <summary>
	/// A level pack. display names it ("LAKE"); lower-cased plus "_package" it is also the shop and
	/// wallet id. needStarCount is the stars that unlock it, 0 for a free pack.
	/// </summary>
	public class Package
	{
		#region Variables

		const int MAX_STAR_COUNT = 3;

		public string display;
		public int needStarCount;
		public Level[] levels;
		public PackageRecord record;
		#endregion


		#region Properties

		public int EarnedStarCount
		{
			get
			{
				int count = 0;
				foreach (Level level in levels)
				{
					count += level.record.earnedStar;
				}
				return count;
			}
		}

		public int TotalStarCount
		{
			get
			{
				return levels.Length * MAX_STAR_COUNT;
			}
		}

		public int ClearedLevelCount
		{
			get
			{
				int count = 0;
				foreach (Level level in levels)
				{
					if (level.record.clearCount > 0)
					{
						count++;
					}
				}
				return count;
			}
		}
		#endregion


		#region Context

		public void SaveContext()
		{
			record.SaveContext();
		}

		internal void LoadContext(int packIndex)
		{
			record = Record.Load<PackageRecord>("pack_" + packIndex);

			for (int levelIndex = 0; levelIndex < levels.Length; levelIndex++)
			{
				levels[levelIndex].LoadContext(string.Format("level_{0}_{1}", packIndex, levelIndex));
			}
		}
		#endregion
	}

	public class PackageRecord : Record
	{
		/// <summary>
		/// Every pack starts locked; Director.SetupPackages opens the free ones.
		/// </summary>
		public bool isLocked = true;
		public int lastLevelIndex;
		public bool isCleared;
		public bool hasEntered;
	}
}
