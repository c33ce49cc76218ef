// Stand-in for the in-app purchase service: the player is not rich, a purchase answers unpaid (unless a test sets
// PurchasesSucceed), a restore finds nothing, and the store page is only logged.
using System;

namespace PriveLio.Store
{
	public static class UncleBill
	{
		/// <summary>Whether a purchase is answered as paid; only a test sets it.</summary>
		public static bool PurchasesSucceed = false;

		public static bool IsRich
		{
			get { return false; }
		}

		public static void OpenStore()
		{
			Console.WriteLine("[billing] open the game's store page");
		}

		/// <summary>Calls back at once with the purchase result.</summary>
		public static void AskForBuy(string priceId, bool consumable, Action<bool> onResult)
		{
			Console.WriteLine("[billing] buy '" + priceId + "'" + (consumable ? " (consumable)" : "") + ": " + (PurchasesSucceed ? "paid" : "not paid"));
			if (onResult != null) onResult(PurchasesSucceed);
		}

		/// <summary>Calls back at once with null: nothing was restored.</summary>
		public static void RestoreAllPurchases(Action<string[]> onRestored)
		{
			Console.WriteLine("[billing] restore purchases: nothing to restore");
			if (onRestored != null) onRestored(null);
		}
	}
}
