using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace PriveLio
{
	/// <summary>
	/// The items the player owns ("coin", "adfree", "lake_package", bundles) and their counts. Save
	/// keeps them in PlayerPrefs under "wallet".
	/// </summary>
	public static class Wallet
	{
		#region Variables (static)

		const string PREFS_KEY = "wallet";

		static Dictionary<string, int> items;
		#endregion


		#region Events

		/// <summary>
		/// Raised by Gain with the item and the change of its count (negative when spent).
		/// </summary>
		public static event Action<InventoryItem, int> itemChangedCallback;
		#endregion


		#region Properties

		static Dictionary<string, int> Items
		{
			get
			{
				if (items == null)
				{
					string json = PlayerPrefs.GetString(PREFS_KEY, string.Empty);
					items = string.IsNullOrEmpty(json)
						? new Dictionary<string, int>()
						: JsonConvert.DeserializeObject<Dictionary<string, int>>(json);
				}
				return items;
			}
		}
		#endregion


		#region Methods

		public static int GetItemCount(string itemId)
		{
			int count;
			Items.TryGetValue(itemId, out count);
			return count;
		}

		/// <summary>
		/// reason tells where the items came from ("iap", "ads", "restore", "event").
		/// </summary>
		public static void Gain(string itemId, int count, string reason = null)
		{
			Items[itemId] = GetItemCount(itemId) + count;
			Debug.Log(string.Format("Wallet : {0} {1:+0;-0} ({2})", itemId, count, reason));

			if (itemChangedCallback != null)
			{
				itemChangedCallback(new InventoryItem { name = itemId }, count);
			}
		}

		public static void Save()
		{
			PlayerPrefs.SetString(PREFS_KEY, JsonConvert.SerializeObject(Items));
			PlayerPrefs.Save();
		}
		#endregion
	}
}
