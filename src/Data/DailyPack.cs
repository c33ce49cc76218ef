using System.Collections.Generic;

namespace Data
{
	/// <summary>
	/// The daily puzzles of one month, level i being day i + 1.
	/// </summary>
	public class DailyPack
	{
		#region Variables

		public Level[] levels;
		public DailyRecord record;
		#endregion


		#region Methods

		/// <summary>
		/// Whether the day's puzzle was cleared on that very day.
		/// </summary>
		public bool IsClearOnDay(int day)
		{
			return record.clearOnDays.Contains(day);
		}

		public void SetClearOnDay(int day, bool isClear)
		{
			record.clearOnDays.Remove(day);
			if (isClear)
			{
				record.clearOnDays.Add(day);
			}
			SaveContext();
		}
		#endregion


		#region Context

		public void SaveContext()
		{
			record.SaveContext();
		}

		internal void LoadContext(int month)
		{
			record = Record.Load<DailyRecord>("daily_" + month);

			for (int day = 0; day < levels.Length; day++)
			{
				levels[day].LoadContext(string.Format("daily_{0}_{1}", month, day));
			}
		}
		#endregion
	}

	public class DailyRecord : Record
	{
		public bool isCompleted;
		public List<int> clearOnDays = new List<int>();
	}
}
