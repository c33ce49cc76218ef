/*
 * Checks auto zoom, the pause menu, the clear popup and the rate and pack-clear prompts, mostly
 * through Game.Player so a test can read or clear the board between commands. Saved records are
 * written before a start with Prefs and Cleared, or with Game.Seed. Several runs share one folder,
 * so each run sees the clears, dates and settings the earlier ones left. Shown, Popups, BoardAt
 * and Middle read single values out of the printed text. Middle works out where the host lays out
 * the tiles, so auto zoom's move can be checked against it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// Auto zoom, the pause menu and a cleared level, and the clear popup's rules.
	/// </summary>
	public class PauseClearTests
	{
		/// <summary>
		/// Adds saved records before a start (a later line of a key wins), or edits the saved ones.
		/// </summary>
		static void Prefs(Game game, Func<string, string> edit)
		{
			// Creates the folder first so records can be written before any run. A missing file is
			// edited as empty text.
			Directory.CreateDirectory(game.DataPath);
			string file = Path.Combine(game.DataPath, "PlayerPrefs.txt");
			// Rewrites the whole file with what edit returns, so edit keeps lines only by
			// appending to or replacing within the text it is given.
			File.WriteAllText(file, edit(File.Exists(file) ? File.ReadAllText(file) : ""));
		}

		static string Cleared(int pack, params int[] levels)
		{
			// Builds one record line per level in the format Seed writes: three stars, one clear,
			// best time 20. The doubled braces print as single braces. Cleared(0, 1, 2) gives the
			// lines for level_0_1 and level_0_2.
			return string.Concat(levels.Select(l => string.Format("s\tlevel_{0}_{1}\t{{\"isOpened\":true,\"earnedStar\":3,\"clearCount\":1,"
				+ "\"bestTime\":20,\"continueCount\":0,\"key\":\"level_{0}_{1}\"}}\n", pack, l)));
		}

		/// <summary>
		/// The text shown at that path (the first match), or null.
		/// </summary>
		static string Shown(string screen, string path)
		{
			// A slash must come before the path, so "PausePopup/musicToggle" matches only that
			// popup's line, while a bare name matches under any parent. The value is what follows
			// the line's first ": ". No match gives null, which Assert.Null uses to show a widget
			// is absent.
			return screen.Split('\n').Where(l => l.Contains("/" + path + ": ")).Select(l => l.Substring(l.IndexOf(": ") + 2).Trim()).FirstOrDefault();
		}

		static string Popups(string screen)
		{
			// Takes the last popups line, so a printout holding several screens gives the newest.
			// 8 is the length of "popups: ", and a chain such as "ClearPopup > HavingFunPopup"
			// comes back whole. With no such line, Last throws.
			return screen.Split('\n').Last(l => l.StartsWith("popups: ")).Substring(8);
		}

		static float[] BoardAt(string board)
		{
			string[] words = board.Split('\n').First(l => l.StartsWith("camera zoom")).Trim().Split(' ');
			// Parses the sixth and seventh words of the first camera zoom line as the board's x
			// and y. The invariant culture makes a decimal point parse the same on any machine.
			return new[] { float.Parse(words[5], CultureInfo.InvariantCulture), float.Parse(words[6], CultureInfo.InvariantCulture) };
		}

		/// <summary>
		/// The middle of the tiles as the board lays them out (0.75 apart across, 1.05 down, each
		/// layer shifted by -0.15, 0.24).
		/// </summary>
		static float[] Middle(List<string[]> tiles)
		{
			// Reads x, y and layer from words 1 to 3 of a Tiles row. For example, tile x 2, y 0,
			// layer 1 lies at 2 × 0.75 − 0.15 = 1.35 across and 0.24 down.
			var x = tiles.Select(t => int.Parse(t[1]) * .75f - int.Parse(t[3]) * .15f).ToList();
			var y = tiles.Select(t => int.Parse(t[2]) * 1.05f + int.Parse(t[3]) * .24f).ToList();
			// The middle is halfway between the outermost tiles, not their average, so tiles
			// bunched on one side do not pull it.
			return new[] { (x.Min() + x.Max()) / 2, (y.Min() + y.Max()) / 2 };
		}

		[Fact]
		public void AutoZoomToggleIsSavedAndTheBoardFollowsTheRemainingTiles()
		{
			using (var game = new Game())
			{
				// A fresh folder starts on the tutorial board, which Clear wins so later starts
				// open MainScene.
				using (var player = game.Start())
					player.Clear();
				// Seeded open so that PlayLevel(0, 5) can start CLASSIC-6.
				game.Seed("level_0_5", "{\"isOpened\":true}");
				using (var player = game.Start())
				{
					player.Do(Game.Join(Game.PlayLevel(0, 5), "wait 3"));
					List<string[]> all = player.Tiles();
					float[] start = BoardAt(player.Do("board"));

					string off = player.Do("tap OnClickAutoZoom autoZoomToggle", "show");
					Assert.Equal("Auto Fit Off", Shown(off, "autoZoomText"));
					Assert.Equal("off", Shown(off, "autoZoomToggle"));
					// With auto zoom off, the board stays put while it is cleared down to six
					// tiles.
					player.Clear(6, "wait 1.5");
					Assert.Equal(start, BoardAt(player.Do("board")));

					string on = player.Do("tap OnClickAutoZoom autoZoomToggle", "wait 2", "show");
					Assert.Equal("Auto Fit On", Shown(on, "autoZoomText"));
					// At left 6 the board already has six tiles, so Clear only waits two seconds
					// and the check runs on the board as it stands. At 4, one more pair is matched
					// first.
					for (int left = 6; left >= 4; left -= 2)
					{
						// The board moves so the middle of the tiles left comes where the whole board's was.
						player.Clear(left, "wait 1.5");
						float[] middle = Middle(player.Tiles()), at = BoardAt(player.Do("board"));
						// Precision 2 compares to two decimals. A middle 0.6 right of the full
						// board's middle puts the board 0.6 left of start.
						Assert.Equal(start[0] - (middle[0] - Middle(all)[0]), at[0], 2);
						Assert.Equal(start[1] - (middle[1] - Middle(all)[1]), at[1], 2);
					}
					// Turned off again so the separate run below reads the saved off state.
					player.Do("tap OnClickAutoZoom autoZoomToggle");
				}
				string again = game.Run(Game.Join(Game.PlayLevel(0, 5), "show"));
				Assert.Equal("off", Shown(again, "autoZoomToggle"));
			}
		}

		[Fact]
		public void PauseMenuResumesRestartsExitsAndSavesTheSound()
		{
			using (var game = new Game())
			{
				// Split on "scene: " anywhere rather than through Game.Screens, so screens[0] is
				// the text before the first screen and the first show is screens[1].
				string[] screens = game.Run(Game.Join(Game.WinTutorial, "tap OnClickNext", "wait 3", "tap OnClickPause", "show", "pause", "resume", "wait 3", "show",
					"tap OnClickPlay", "wait 2", "show", "key escape", "show", "tap OnClickClose", "show",
					"tap OnClickPause", "tap OnClickMusicBtn musicToggle", "tap OnClickSoundBtn soundToggle", "tap OnClickHowToPlay", "show",
					"tap OnClickRight", "show", "tap OnClickLeft", "show", "tap OnClickClose", "tap OnClickSetting", "show", "tap OnClickClose",
					"tap OnClickRestart", "show", "tap OnClickNo", "show", "tap OnClickRestart", "tap OnClickYes", "show",
					"tap OnClickPause", "tap OnClickExit", "show")).Split("scene: ");

				Assert.StartsWith("PlayScene\npopups: PausePopup\n", screens[1]);
				// The clock holds while PausePopup is open, even through the app's pause and
				// resume and three seconds of waiting.
				Assert.Equal(Shown(screens[1], "playTime"), Shown(screens[2], "playTime"));
				Assert.StartsWith("PlayScene\npopups: \n", screens[3]);
				Assert.NotEqual(Shown(screens[2], "playTime"), Shown(screens[3], "playTime"));
				// Escape on the play board opens PausePopup.
				Assert.StartsWith("PlayScene\npopups: PausePopup\n", screens[4]);
				Assert.StartsWith("PlayScene\npopups: \n", screens[5]);

				Assert.StartsWith("PlayScene\npopups: PausePopup > HowToPlayPopup\n", screens[6]);
				Assert.Equal("off", Shown(screens[6], "PausePopup/musicToggle"));
				Assert.Equal("off", Shown(screens[6], "PausePopup/soundToggle"));
				Assert.Contains("sound: music off, effects off", screens[6]);
				Assert.Equal("howtoplay_1", Shown(screens[6], "page0"));
				Assert.Null(Shown(screens[6], "leftBtn"));
				Assert.Equal("howtoplay_2", Shown(screens[7], "page1"));
				Assert.Equal("btn_left", Shown(screens[7], "leftBtn"));
				Assert.Equal("howtoplay_1", Shown(screens[8], "page0"));

				Assert.StartsWith("PlayScene\npopups: PausePopup > SettingPopup\n", screens[9]);
				Assert.Equal("off", Shown(screens[9], "SettingPopup/musicToggle"));
				Assert.StartsWith("PlayScene\npopups: PausePopup > NewBoardPopup\n", screens[10]);
				Assert.StartsWith("PlayScene\npopups: PausePopup\n", screens[11]);
				Assert.StartsWith("PlayScene\npopups: \n", screens[12]);
				// Restart puts the clock back to 00:00.
				Assert.Equal("00:00", Shown(screens[12], "playTime"));
				// screens[11] runs up to the next screen, so it also holds what the Restart and
				// Yes after its show printed, and the stage lines come from those taps.
				Assert.Contains("stage end not cleared", screens[11]);
				Assert.Contains("stage start CLASSIC_1", screens[11]);
				Assert.StartsWith("LevelScene\npopups: \n", screens[13]);
				Assert.Equal("CLASSIC", Shown(screens[13], "packageNameText"));

				// A new run shows the sound toggles still off.
				string next = game.Run(Game.Join(Game.PlayLevel(0, 1), "wait 2", "tap OnClickPause", "show"));
				Assert.Equal("off", Shown(next, "PausePopup/musicToggle"));
				Assert.Equal("off", Shown(next, "PausePopup/soundToggle"));
			}
		}

		[Fact]
		public void ClearedLevelShowsItsTimesAndGoesOn()
		{
			using (var game = new Game())
			using (var player = game.Start())
			{
				player.Clear();
				string clear = player.Do("wait 2", "show");
				Assert.Equal("ClearPopup", Popups(clear));
				// On a first clear the clear time is the play time and the best time equals it,
				// which brings the best badge.
				Assert.Equal(Shown(clear, "playTime"), Shown(clear, "clearTimeText"));
				Assert.Equal(Shown(clear, "clearTimeText"), Shown(clear, "bestTimeText"));
				Assert.Equal("No Items\\n& In 00:30", Shown(clear, "mileStoneText"));
				Assert.Equal("clear_best_badge", Shown(clear, "bestBadge"));
				Assert.Equal("clear_btn_next", Shown(clear, "nextBtn"));

				Assert.Contains("stage start CLASSIC_1", player.Do("tap OnClickNext", "wait 3"));
				player.Clear();
				string exit = player.Do("wait 2", "tap OnClickClose", "show");
				Assert.Contains("scene: LevelScene\npopups: \n", exit);
				// Six stars: three each for the tutorial and CLASSIC-2.
				Assert.Equal("6", Shown(exit, "totalStarCount"));
			}
		}

		[Fact]
		public void BestTimeAndStarsKeepTheBestAndReplayPlaysAgain()
		{
			using (var game = new Game())
			using (var player = game.Start())
			{
				player.Clear();
				// Six seconds of waiting before clearing make this clear slow. Replay then clears
				// after only two, so its time is shorter.
				player.Do("wait 2", "tap OnClickNext", "wait 6");
				player.Clear();
				string slow = player.Do("wait 2", "show");
				Assert.Equal("clear_best_badge", Shown(slow, "bestBadge"));

				Assert.Contains("stage start CLASSIC_1", player.Do("tap OnClickReplay", "wait 2"));
				player.Clear();
				string fast = player.Do("wait 2", "show");
				Assert.Equal("clear_best_badge", Shown(fast, "bestBadge"));
				Assert.Equal(Shown(fast, "clearTimeText"), Shown(fast, "bestTimeText"));
				// Ordinal order works because both times print as two-digit mm:ss, so "00:08"
				// sorts before "00:12".
				Assert.True(string.CompareOrdinal(Shown(fast, "clearTimeText"), Shown(slow, "clearTimeText")) < 0);

				// After a hint the clear earns one star and no badge, and the fast clear's best
				// time stays.
				player.Do("tap OnClickReplay", "wait 4", "tap OnClickHint");
				// Clear's own output is kept so the stage end line counts wherever it was printed.
				string hinted = player.Clear() + player.Do("wait 2", "show");
				Assert.Contains("stage end cleared, 1 stars", hinted);
				Assert.Null(Shown(hinted, "bestBadge"));
				Assert.Equal(Shown(fast, "bestTimeText"), Shown(hinted, "bestTimeText"));
				Assert.NotEqual(Shown(hinted, "clearTimeText"), Shown(hinted, "bestTimeText"));

				string levels = player.Do("tap OnClickClear", "show");
				Assert.Contains("scene: LevelScene\n", levels);
				// Still six: a one-star clear does not lower the three stars the level already
				// holds.
				Assert.Equal("6", Shown(levels, "totalStarCount"));
			}
		}

		[Fact]
		public void RatePromptComesAtTenAndEveryThirtiethClearOnlyWhenAllowed()
		{
			using (var game = new Game())
			{
				// The tenth clear on the first run: no prompt.
				Prefs(game, text => text + Cleared(0, 1, 2, 3, 4, 5, 6, 7, 8, 9));
				// Nine seeded clears plus the tutorial this run wins make ten.
				using (var player = game.Start())
				{
					player.Clear();
					Assert.Equal("ClearPopup", Popups(player.Do("wait 2", "show")));
				}
				// A later run at ten: HavingFun, No, then feedback by mail.
				using (var player = game.Start())
				{
					// Replaying the tutorial keeps the count at ten, yet this later run prompts
					// where the first did not.
					player.Do(Game.Join(Game.PlayLevel(0, 0), "wait 3"));
					player.Clear();
					Assert.Contains("popups: ClearPopup > HavingFunPopup\n", player.Do("wait 2", "show"));
					Assert.Contains("popups: ClearPopup > FeedbackPopup\n", player.Do("tap OnClickNegative", "show"));
					Assert.Contains("[mail]", player.Do("tap OnClickPositive"));
				}
				// Asked less than a day ago: no prompt.
				using (var player = game.Start())
				{
					player.Do(Game.Join(Game.PlayLevel(0, 0), "wait 3"));
					player.Clear();
					Assert.Equal("ClearPopup", Popups(player.Do("wait 2", "show")));
				}
				// A day later at eleven: no prompt; at thirty: HavingFun, Yes, rated in the store.
				Prefs(game, text => text.Replace("\"rateDate\":\"" + DateTime.Now.ToString("yyyy/MM/dd"), "\"rateDate\":\"2000/01/01") + Cleared(1, 0));
				// Moves today's saved rateDate back by replacing only its date part, and adds
				// level_1_0 for an eleventh clear.
				using (var player = game.Start())
				{
					player.Do(Game.Join(Game.PlayLevel(0, 0), "wait 3"));
					player.Clear();
					Assert.Equal("ClearPopup", Popups(player.Do("wait 2", "show")));
				}
				// 1_1 to 1_3, four each of packs 2 to 4, two of pack 5 and 6_0 add 18, making 29.
				// Clearing level_5_2 next makes 30.
				Prefs(game, text => text + Cleared(1, 1, 2, 3) + Cleared(2, 0, 1, 2, 3) + Cleared(3, 0, 1, 2, 3) + Cleared(4, 0, 1, 2, 3) + Cleared(5, 0, 1) + Cleared(6, 0));
				game.Seed("level_5_2", "{\"isOpened\":true}");
				using (var player = game.Start())
				{
					player.Do(Game.Join(Game.PlayLevel(5, 2), "wait 3"));
					player.Clear();
					Assert.Contains("popups: ClearPopup > HavingFunPopup\n", player.Do("wait 2", "show"));
					Assert.Contains("popups: ClearPopup > RatePopup\n", player.Do("tap OnClickPositive", "show"));
					Assert.Contains("[billing] open the game's store page", player.Do("tap OnClickPositive"));
				}
				// Rated: not again.
				Prefs(game, text => text.Replace("\"rateDate\":\"" + DateTime.Now.ToString("yyyy/MM/dd"), "\"rateDate\":\"2000/01/01"));
				// The date is moved back again so that it is not what holds the prompt back.
				using (var player = game.Start())
				{
					player.Do(Game.Join(Game.PlayLevel(5, 2), "wait 3"));
					player.Clear();
					Assert.Equal("ClearPopup", Popups(player.Do("wait 2", "show")));
				}
			}
		}

		[Fact]
		public void PackageClearShowsOnceAndBeforeTheRatePrompt()
		{
			using (var game = new Game())
			{
				using (var player = game.Start())
					player.Clear();
				// Tutorial, five CLASSIC and three LAKE levels make nine, so clearing LAKE's last
				// level, index 3, is the tenth.
				Prefs(game, text => text + Cleared(0, 1, 2, 3, 4, 5) + Cleared(1, 0, 1, 2));
				game.Seed("level_1_3", "{\"isOpened\":true}");
				using (var player = game.Start())
				{
					// The last of LAKE is the tenth clear: the pack's popup wins.
					player.Do(Game.Join(Game.PlayLevel(1, 3), "wait 3"));
					player.Clear();
					Assert.Contains("popups: ClearPopup > PackageClearPopup\n", player.Do("wait 2", "show"));
					string clear = player.Do("tap OnClickClose", "show");
					Assert.Contains("popups: ClearPopup\n", clear);
					// On a pack's last level, the ClearPopup offers exit and no next button.
					Assert.Equal("clear_btn_exit", Shown(clear, "exitBtn"));
					Assert.Null(Shown(clear, "nextBtn"));

					// Cleared again: no pack popup, and now the rate prompt.
					player.Do("tap OnClickReplay", "wait 3");
					player.Clear();
					Assert.Contains("popups: ClearPopup > HavingFunPopup\n", player.Do("wait 2", "show"));
					// Three closes take the popups down to LAKE's LevelScene.
					string exit = player.Do("tap OnClickClose", "tap OnClickClose", "tap OnClickClose", "show");
					Assert.Contains("scene: LevelScene\npopups: \n", exit);
					Assert.Equal("LAKE", Shown(exit, "packageNameText"));
				}
			}
		}
	}
}
