namespace PriveLio
{
	/// <summary>
	/// A product of the shop catalog. Its id is also the store's product id; buying it puts each
	/// reward in the Wallet. A consumable can be bought again and is never restored.
	/// </summary>
	public class ShopItem
	{
		public class Package
		{
			public string itemId;
			public int count;
		}

		public string id;
		public bool consumable;
		public Package[] rewards;

		public string GetPriceID()
		{
			return id;
		}
	}
}
