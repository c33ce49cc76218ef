using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

namespace PriveLio.Context
{
	/// <summary>
	/// The shop catalog, read once from the text resource "Shop" (Resources/Shop.json).
	/// </summary>
	public static class UncleBill
	{
		#region Variables (static)

		const string CATALOG_PATH = "Shop";

		static Dictionary<string, ShopItem> shopItems;
		#endregion


		#region Methods

		/// <summary>
		/// The catalog entry for the id, or null when the shop has no such item.
		/// </summary>
		public static ShopItem GetShopItemByID(string id)
		{
			if (shopItems == null)
			{
				shopItems = new Dictionary<string, ShopItem>();
				string json = Resources.Load<TextAsset>(CATALOG_PATH).text;
				foreach (ShopItem item in JsonConvert.DeserializeObject<ShopItem[]>(json))
				{
					shopItems[item.id] = item;
				}
			}

			ShopItem shopItem;
			shopItems.TryGetValue(id, out shopItem);
			return shopItem;
		}
		#endregion
	}
}
