using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using PriveLio;
using UnityEngine;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// The store opened from a coin counter, the reward popups, and the rules they
	/// rest on: owned bundles, the coin offers' order, unpaid and paid purchases, the video reward.
	/// </summary>
	public class StoreTests
	{
		static string Popups(string screen)
		{
			return screen.Split('\n')[1];
		}

		/// <summary>
		/// The coin amounts the store lists, top first.
		/// </summary>
		static string Offers(string screen)
		{
			return string.Join(" ", Regex.Matches(screen, @"CoinStoreItem/titleText: (\d+)").Select(m => m.Groups[1].Value));
		}

		static string Bundles(string screen)
		{
			return string.Join(" ", Regex.Matches(screen, @"BundleStoreItem/ribbonSprite: Badge_ribbon_(\d)").Select(m => m.Groups[1].Value));
		}

		[Fact]
		public void CoinCounterOpensTheStore()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				string output = game.Run("tap OnClickShop", "show", "item CoinStoreItem 0", "show", "wait 3", "show",
					"item CoinStoreItem 0 OnClickAdfreeIcon", "show", "tap OnClickOK", "tap OnToggleTap Coin", "show",
					"tap OnClickRestore", "tap OnClickClose", "show");
				string[] screens = Game.Screens(output);

				Assert.Equal("popups: StorePopup", Popups(screens[0]));
				Assert.Contains("MainScene/CoinUI/txtCoin: 0", screens[0]);
				Assert.Equal("1 2 3", Bundles(screens[0]));
				Assert.Equal("10 200 700 1000 1500 3000", Offers(screens[0]));
				Assert.Contains("Package: on", screens[0]);
				// The video pays its coins; the coins fly to the counter, which then shows them.
				Assert.Contains("[ads] rewarded video 'videoReward' watched to the end", output);
				Assert.Contains("StorePopup/CoinGetAnim: coin_get", screens[1]);
				Assert.DoesNotContain("CoinGetAnim", screens[2]);
				Assert.Contains("MainScene/CoinUI/txtCoin: 10", screens[2]);
				Assert.Equal("popups: StorePopup > TipPopup", Popups(screens[3]));
				Assert.Contains("TipPopup/beforeBuying: tip_before_buying", screens[3]);
				Assert.DoesNotContain("afterBuying", screens[3]);
				// The coin tab hides the bundles.
				Assert.Contains("Coin: on", screens[4]);
				Assert.Contains("Package: off", screens[4]);
				Assert.Equal("", Bundles(screens[4]));
				Assert.Contains("[billing] restore purchases: nothing to restore", output);
				Assert.Equal("popups: ", Popups(screens[5]));
			}
		}

		[Fact]
		public void RewardPopupsCreditAndClose()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				string output = game.Run("popup PushAlarmPopup 700coins", "show", "tap OnClickGet",
					"popup CoinSystemNoticePopup 50", "show", "tap OnClickClose", "show",
					"popup DailyAlarmPopup", "tap OnClickOK", "popup DailyAlarmPopup", "key escape");
				string[] screens = Game.Screens(output);

				// The push message's shop item is credited on entry and the message is used.
				Assert.Contains("MainScene/CoinUI/txtCoin: 700", screens[0]);
				Assert.Contains("PushAlarmPopup/rewardImage: image_box_fire", screens[0]);
				Assert.Contains("[push] message '700coins' used", output);
				Assert.Contains("[host] PushAlarmPopup closed: null", output);
				// The coin notice pays when it closes and the main scene's counter follows.
				Assert.Contains("CoinSystemNoticePopup/txtReward: 50", screens[1]);
				Assert.Contains("MainScene/CoinUI/txtCoin: 700", screens[1]);
				Assert.Contains("MainScene/CoinUI/txtCoin: 750", screens[2]);
				Assert.Contains("[host] DailyAlarmPopup closed: True\n[host] DailyAlarmPopup closed: False", output);

				// Both rewards are kept for the next start.
				Assert.Contains("MainScene/CoinUI/txtCoin: 750", game.Run("show"));
			}
		}

		[Fact]
		public void OwnedBundlesAreLeftOutAndCoinOffersKeepTheirOrder()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				// Bundle 2 bought, all of bundle 1's packs bought one by one, two of bundle 3's three.
				game.Seed("wallet", "{\"harmonybalancelifecoin_bundle2\":1,"
					+ "\"lake_package\":1,\"mountain_package\":1,\"fire_package\":1,\"forest_package\":1,\"rain_package\":1}");
				string[] screens = Game.Screens(game.Run("tap OnClickShop", "show", "tap OnClickClose", "tap OnClickShop", "show"));

				Assert.Equal("3", Bundles(screens[0]));
				Assert.Equal("10 200 700 1000 1500 3000", Offers(screens[0]));
				// Opened again, the list is built anew, the same.
				Assert.Equal("3", Bundles(screens[1]));
				Assert.Equal("10 200 700 1000 1500 3000", Offers(screens[1]));
			}
		}

		[Fact]
		public void StoreInPlayHoldsTheBoardAndUnpaidBuysGrantNothing()
		{
			using (var game = new Game())
			{
				string output = game.Run(Game.WinTutorial.Concat(new[] { "tap OnClickNext", "wait 3", "show", "tap OnClickShop", "wait 5", "show",
					"item CoinStoreItem 1", "key escape", "show", "tap OnClickShop", "item BundleStoreItem 0", "key escape", "wait 2", "show",
					"tap OnClickShop", "item CoinStoreItem 0", "wait 3", "key escape", "show" }).ToArray());
				string[] screens = Game.Screens(output);
				string time = Regex.Match(screens[0], @"playTime: (\S+)").Value;

				Assert.Contains("PlayOverlay/topUIRoot/CoinUI/txtCoin: 0", screens[0]);
				// The timer stands while the store is open.
				Assert.Equal("popups: StorePopup", Popups(screens[1]));
				Assert.Contains(time, screens[1]);
				// Unpaid: nothing is granted and the screen unlocks, so Back closes the store.
				Assert.Contains("[billing] buy '200coins' (consumable): not paid", output);
				// On a weekend the first bundle is sold as its sale product.
				bool weekend = DateTime.Now.DayOfWeek == DayOfWeek.Saturday || DateTime.Now.DayOfWeek == DayOfWeek.Sunday;
				Assert.Contains("[billing] buy '" + (weekend ? "weekendbundle" : "lakemountainfirecoin_bundle1") + "': not paid", output);
				Assert.Equal("popups: ", Popups(screens[2]));
				Assert.Equal("popups: ", Popups(screens[3]));
				Assert.Contains("CoinUI/txtCoin: 0", screens[3]);
				Assert.DoesNotContain(time, screens[3]);
				// A video pays ten coins to the play screen's counter.
				Assert.Contains("[log] Wallet : coin +10 (ads)", output);
				Assert.Contains("PlayOverlay/topUIRoot/CoinUI/txtCoin: 10", screens[4]);
				Assert.DoesNotContain("_package", File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt")));
			}
		}

	}

	/// <summary>
	/// The purchase paths in process (the engine's statics are shared, hence the collection).
	/// </summary>
	[Collection("Engine")]
	public class StorePurchaseTests
	{
		/// <summary>
		/// A paid purchase (only a test's own call makes one) grants the catalog's rewards and saves
		/// them. With its own player-data folder; counts are compared, not taken whole.
		/// </summary>
		[Fact]
		public void PaidPurchaseGrantsTheCatalogRewards()
		{
			string data = Path.Combine(Path.GetTempPath(), "mahjong-test-" + Guid.NewGuid().ToString("N"));
			string before = Application.persistentDataPath;
			Directory.CreateDirectory(data);
			EngineHost.Configure(Application.dataPath, data, Application.version);
			PriveLio.Store.UncleBill.PurchasesSucceed = true;
			try
			{
				var results = new List<bool>();
				Action<bool> done = results.Add;
				string[] ids = { "coin", "lakemountainfirecoin_bundle1", "lake_package", "mountain_package", "fire_package", "rain_package" };
				int[] counts = ids.Select(Wallet.GetItemCount).ToArray();

				BundleStoreItem bundle = new GameObject("BundleStoreItem").AddComponent<BundleStoreItem>();
				typeof(BundleStoreItem).GetMethod("PurchasePackageBundle", BindingFlags.Instance | BindingFlags.NonPublic)
					.Invoke(bundle, new object[] { "lakemountainfirecoin_bundle1", done });
				CoinStoreItem coins = new GameObject("CoinStoreItem").AddComponent<CoinStoreItem>();
				coins.Init(200);
				typeof(CoinStoreItem).GetMethod("PurchaseItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(coins, new object[] { done });

				Assert.Equal(new[] { true, true }, results);
				Assert.False(Scene.IsLocked);
				Assert.Equal(new[] { 700, 1, 1, 1, 1, 0 }, ids.Select((id, i) => Wallet.GetItemCount(id) - counts[i]).ToArray());
				Assert.Contains("\"coin\":" + (counts[0] + 700), File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")));
			}
			finally
			{
				PriveLio.Store.UncleBill.PurchasesSucceed = false;
				EngineHost.Configure(Application.dataPath, before, Application.version);
				Directory.Delete(data, true);
			}
		}
	}
}
