using System.Collections.Generic;

namespace Data
{
	/// <summary>
	/// Game-wide saved state: progress flags, settings and the suspended board.
	/// </summary>
	public class Game
	{
		#region Variables

		public GameRecord record;
		#endregion


		#region Context

		public void SaveContext()
		{
			record.SaveContext();
		}

		public void DeleteSavedGame()
		{
			record.savedLevel = null;
			record.isSaveGameDaily = false;
			SaveContext();
		}

		internal void LoadContext()
		{
			record = Record.Load<GameRecord>("game");
		}
		#endregion
	}

	public class GameRecord : Record
	{
		public Setting setting = new Setting();

		public bool isTutorialClear;
		public string lastUpdateVersion = string.Empty;

		#region Saved game

		/// <summary>
		/// Copy of the suspended level with the tiles still on the board; null when there is none.
		/// </summary>
		public Level savedLevel;
		public int savedPlayTime;
		public int savedStarCount;
		public bool isSaveGameDaily;
		#endregion

		#region Rating

		public bool isRated;

		/// <summary>
		/// "yyyy/MM/dd 00:00:00" of the last rating prompt.
		/// </summary>
		public string rateDate = string.Empty;
		#endregion

		#region Quest

		public int usedHintCount;
		public int usedShuffleCount;
		public bool isUsedHintTenTimes;
		public bool isUsedShuffleTenTimes;
		public bool isHowToPlayClicked;
		public bool isNoInputAchieved;
		public bool isCollect100Stars;
		public bool isCollect500Stars;
		public bool isCollect1000Stars;
		public bool isCollect3000Stars;
		public bool isCollect4000Stars;
		public bool isCollect5000Stars;

		/// <summary>
		/// Quests (GroupIndex * 100 + Index) already seen on the completed tab.
		/// </summary>
		public List<int> achievedQuestIndices = new List<int>();
		#endregion
	}
}
