using UnityEngine;

namespace PriveLio
{
	/// <summary>
	/// Platform start-up; Init runs once as the game starts, before anything reads BMPlatform.
	/// </summary>
	public static class Platform
	{
		#region Methods

		public static void Init()
		{
			Context.BMPlatform.Init();
		}
		#endregion
	}
}


namespace PriveLio.Context
{
	/// <summary>
	/// The running platform: whether this is the first start after install.
	/// </summary>
	public static class BMPlatform
	{
		#region Variables (static)

		/// <summary>
		/// Set once the first start has begun, so every later start reads it.
		/// </summary>
		const string FIRST_RUN_KEY = "BMPlatform.firstRunDone";
		#endregion


		#region Properties

		/// <summary>
		/// True for the whole of the first start after install, false on every later one.
		/// </summary>
		public static bool isFirstRun { get; private set; }
		#endregion


		#region Methods

		internal static void Init()
		{
			isFirstRun = PlayerPrefs.GetInt(FIRST_RUN_KEY, 0) == 0;

			PlayerPrefs.SetInt(FIRST_RUN_KEY, 1);
			PlayerPrefs.Save();
		}
		#endregion
	}
}
