using System;

namespace Data
{
	/// <summary>
	/// The whole data model: level packs and daily packs from the data file, and the game-wide
	/// record.
	/// </summary>
	public class Root : IContext
	{
		#region Variables

		public Package[] packages;

		/// <summary>
		/// One pack per month, January first; one level per day.
		/// </summary>
		public DailyPack[] dailyPacks;

		public Game gameData;
		#endregion


		#region Properties

		/// <summary>
		/// Stars earned over all packs.
		/// </summary>
		public int TotalStarCount
		{
			get
			{
				int count = 0;
				foreach (Package pack in packages)
				{
					count += pack.EarnedStarCount;
				}
				return count;
			}
		}

		/// <summary>
		/// Levels cleared at least once over all packs.
		/// </summary>
		public int TotalClearedCount
		{
			get
			{
				int count = 0;
				foreach (Package pack in packages)
				{
					count += pack.ClearedLevelCount;
				}
				return count;
			}
		}
		#endregion


		#region Methods

		/// <summary>
		/// Index of the pack holding the level, found by its record, so a copy of the level (a saved
		/// board) finds its pack too; -1 when no pack holds it.
		/// </summary>
		public int GetPackageIndex(Level level)
		{
			for (int packIndex = 0; packIndex < packages.Length; packIndex++)
			{
				if (Array.Exists(packages[packIndex].levels, l => l.record.Key == level.record.Key))
				{
					return packIndex;
				}
			}
			return -1;
		}

		public void LoadContext()
		{
			for (int packIndex = 0; packIndex < packages.Length; packIndex++)
			{
				packages[packIndex].LoadContext(packIndex);
			}

			for (int month = 0; month < dailyPacks.Length; month++)
			{
				dailyPacks[month].LoadContext(month);
			}

			gameData = new Game();
			gameData.LoadContext();
		}
		#endregion
	}
}
