using UnityEngine;
using Newtonsoft.Json;

namespace Data
{
	/// <summary>
	/// A data model that DataContainer loads: LoadContext runs once the static content is read and
	/// gives every part its record.
	/// </summary>
	public interface IContext
	{
		void LoadContext();
	}

	/// <summary>
	/// The player's part of a data object. It is kept in PlayerPrefs as JSON under a key derived
	/// from its owner, e.g. "pack_1", "level_1_4", "daily_0", "daily_0_12" or "game".
	/// </summary>
	public abstract class Record
	{
		#region Variables

		[JsonProperty]
		string key;
		#endregion


		#region Properties

		/// <summary>
		/// The key also travels inside a copied level, so a saved board still names its level.
		/// </summary>
		internal string Key
		{
			get
			{
				return key;
			}
		}
		#endregion


		#region Context

		public void SaveContext()
		{
			PlayerPrefs.SetString(key, JsonConvert.SerializeObject(this));
			PlayerPrefs.Save();
		}

		/// <summary>
		/// A record that was never saved reads as a new one, with its fields' initial values.
		/// </summary>
		internal static T Load<T>(string key) where T : Record, new()
		{
			T record = new T();

			string json = PlayerPrefs.GetString(key, string.Empty);
			if (!string.IsNullOrEmpty(json))
			{
				JsonConvert.PopulateObject(json, record);
			}

			record.key = key;
			return record;
		}
		#endregion
	}
}
