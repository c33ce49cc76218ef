/*
 * Checks the menu scenes by running the host on a folder where the tutorial has been won, then
 * tapping buttons and pack or level items and reading the printed screens. Pack picks out one
 * pack's lines from a screen, and Prefs reads the saved records straight from the file. Records
 * are added with Game.Seed between runs, so a later run starts from the stars, opened levels,
 * purchases or versions they hold.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// The main, package and level scenes and the settings, and the rules they rest
	/// on: pack unlocking, completed percentage, level paging and the update notice.
	/// </summary>
	public class MenuTests
	{
		/// <summary>
		/// Plays pack 0, level 1 from LevelScene and wins it with three stars.
		/// </summary>
		static readonly string[] SecondLevel =
		{
			"item LevelItem 1", "wait 2", "tile 0 2 0", "tile 6 2 0", "tile 0 0 0", "tile 2 2 0",
			"tile 2 0 0", "tile 4 2 0", "tile 4 0 0", "tile 6 0 0", "wait 3",
		};

		/// <summary>
		/// The lines a pack's item shows in the pack list.
		/// </summary>
		static string Pack(string screen, string title)
		{
			// Starts at the pack's own title line, so any lines an item prints before its title
			// fall to the previous pack. A title not on the screen makes IndexOf return -1 and
			// Substring throw.
			string item = screen.Substring(screen.IndexOf("title: " + title + "\n"));
			// Searches from just past that line: "title: " and the line break are 8 characters, so
			// for LAKE the search starts 12 characters in.
			int next = item.IndexOf("/title: ", title.Length + 8);
			// The last pack on the screen has no next title, so its part runs to the end.
			return next < 0 ? item : item.Substring(0, next);
		}

		static string Prefs(Game game)
		{
			// Reads the whole record file as text, and throws if no run has written it yet.
			return File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"));
		}

		[Fact]
		public void MainSceneButtonsDoWhatTheySay()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				string output = game.Run("show", "tap OnClickContact", "tap OnClickRemoveAd", "show", "tap OnClickRestore", "tap OnClickRate",
					"key escape", "show", "tap OnClickPlayOn", "show", "key escape", "tap OnClickClose", "key escape", "tap OnClickQuit", "show");
				string[] screens = Game.Screens(output);

				// Five shows but four screens: nothing is printed for the show after Quit.
				Assert.Equal(4, screens.Length);
				Assert.StartsWith("MainScene\npopups: \n", screens[0]);
				Assert.Contains("[mail] open a feedback mail", output);
				Assert.Contains("[billing] buy 'adfree': not paid", output);
				// Buying ad removal was not paid, so the ad layout stays.
				Assert.Contains("withAdLayout: main_layout_ad", screens[1]);
				Assert.DoesNotContain("withoutAdLayout", screens[1]);
				Assert.Contains("[billing] restore purchases: nothing to restore", output);
				Assert.Contains("[billing] open the game's store page", output);
				// Rate is checked through the saved records, not the screen.
				Assert.Contains("\"isRated\":true", Prefs(game));
				Assert.StartsWith("MainScene\npopups: ExitPopup\n", screens[2]);
				Assert.StartsWith("MainScene\npopups: \n", screens[3]);
				Assert.Contains("[native] quit the application", output);
			}
		}

		[Fact]
		public void PackageSceneListsPacksAndKeepsLockedOnesLocked()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				string[] screens = Game.Screens(game.Run("tap OnClickStart", "show", "item PackageItem 1", "show", "tap OnClickOK", "show",
					"item PackageItem 0", "show", "key escape", "tap OnClickBack", "show"));

				// Three of 39 stars are the tutorial's. One of 13 levels is 7.7%, printed as 8%,
				// so the percentage is rounded rather than cut.
				Assert.Contains("starCount: 3/39\n", Pack(screens[0], "CLASSIC"));
				Assert.Contains("completeStateText: 8% completed\n", Pack(screens[0], "CLASSIC"));
				Assert.Contains("unlockConditionText: 6 to unlock\n", Pack(screens[0], "LAKE"));
				Assert.Contains("locked: package_lock\n", Pack(screens[0], "LAKE"));
				Assert.DoesNotContain("completed", Pack(screens[0], "LAKE"));
				Assert.Contains("PackageScene/totalStarCount: 3", screens[0]);
				Assert.Contains("popups: PackageLockPopup", screens[1]);
				// The popup's 3 is what LAKE still needs: 6 stars to unlock less the 3 earned.
				Assert.Contains("messageText: 3\n", screens[1]);
				Assert.Contains("popups: \n", screens[2]);
				Assert.Contains("unlockConditionText: 6 to unlock", screens[2]);
				// screens[3] is CLASSIC's LevelScene. Escape returns to PackageScene and Back to
				// MainScene.
				Assert.Contains("packageNameText: CLASSIC", screens[3]);
				Assert.StartsWith("MainScene", screens[4]);
			}
		}

		[Fact]
		public void LevelScenePagesLevelsAndStartsOpenOnes()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				// LevelItem numbers count from 0, so LevelItem 1 plays CLASSIC-2. Tapping
				// LevelItem 2, the third level, leaves LevelScene showing.
				string[] screens = Game.Screens(game.Run("tap OnClickStart", "item PackageItem 0", "show", "tap OnClickRight", "show",
					"tap OnClickLeft", "item LevelItem 2", "show", "tap OnClickBack", "show", "item PackageItem 0", "item LevelItem 1", "show"));

				Assert.Contains("pageCountText: 1/2", screens[0]);
				// Page one ends with level 12 and page two holds 13. The line break keeps a longer
				// number such as 120 from matching.
				Assert.Contains("page0/LevelItem/levelIndex: 12\n", screens[0]);
				Assert.DoesNotContain("levelIndex: 13", screens[0]);
				Assert.Contains("LevelItem/bestTime: Best 00:0", screens[0]);
				Assert.Contains("LevelItem/star3: top_star_n", screens[0]);
				Assert.Contains("rightBtn", screens[0]);
				Assert.DoesNotContain("leftBtn", screens[0]);
				Assert.Contains("pageCountText: 2/2", screens[1]);
				Assert.Contains("page1/LevelItem/levelIndex: 13\n", screens[1]);
				Assert.Contains("leftBtn", screens[1]);
				Assert.DoesNotContain("rightBtn", screens[1]);
				Assert.DoesNotContain("blocker", screens[1]);
				Assert.StartsWith("LevelScene", screens[2]);
				Assert.StartsWith("PackageScene", screens[3]);
				Assert.StartsWith("PlayScene", screens[4]);
				Assert.Contains("matchablePair: CLASSIC-2", screens[4]);
			}
		}

		[Fact]
		public void SettingsAreSavedAndSwitchThePlayScreen()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				// The first run turns off seven toggles in SettingPopup. Each tap names the
				// handler and then the toggle.
				string first = game.Run("tap OnClickSetting", "tap OnClickMusicToggle musicToggle", "tap OnClickSoundToggle soundToggle",
					"tap OnClickNotificationToggle notiToggle", "tap OnClickFreeTileToggle freeTileToggle", "tap OnClickShowTimeToggle showTimeToggle",
					"tap OnClickShowGoalToggle showGoalToggle", "tap OnClickShowLeftMatchToggle showLeftMatchToggle", "tap OnClickRestore");
				// The second run reads the toggles back and plays the tutorial board with time,
				// goal and match count hidden. From the pause menu it then turns music, the free
				// tile toggle and time back on.
				string output = game.Run("tap OnClickSetting", "show", "tap OnClickClose", "tap OnClickStart", "item PackageItem 0",
					"item LevelItem 0", "wait 2", "show", "board", "tap OnClickPause", "tap OnClickSetting", "tap OnClickMusicToggle musicToggle",
					"tap OnClickFreeTileToggle freeTileToggle", "tap OnClickShowTimeToggle showTimeToggle", "show", "board");
				string[] screens = Game.Screens(output);
				// Each board printout has a camera zoom line, so boards[0] and boards[1] hold what
				// follows the first and the second board command.
				string[] boards = output.Split("camera zoom").Skip(1).ToArray();

				Assert.Contains("[billing] restore purchases: nothing to restore", first);
				Assert.Equal(7, screens[0].Split('\n').Count(l => l.Contains("SettingPopup/") && l.EndsWith(": off")));
				Assert.DoesNotContain("playTime", screens[1]);
				Assert.DoesNotContain("missionText", screens[1]);
				Assert.DoesNotContain("remainCount", screens[1]);
				Assert.DoesNotContain(" dim", boards[0]);
				Assert.Contains("PausePopup/musicToggle: on", screens[2]);
				Assert.Contains("PausePopup/soundToggle: off", screens[2]);
				Assert.Contains("sound: music on, effects off", screens[2]);
				Assert.Contains("timerRoot/playTime", screens[2]);
				Assert.DoesNotContain("missionText", screens[2]);
				// With the free tile toggle on again, tiles that cannot be matched are printed
				// dim.
				Assert.Contains("UNMATCHABLE dim", boards[1]);
			}
		}

		[Fact]
		public void PacksUnlockByStarsOrByAPurchaseRecord()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				// SecondLevel pairs each upper 10 with a lower 10, not the lower 10s together as
				// Lose in LossResumeTests does. It wins with three stars, for six in all.
				string[] screens = Game.Screens(game.Run(new[] { "tap OnClickStart", "item PackageItem 0" }.Concat(SecondLevel)
					.Concat(new[] { "key escape", "key escape", "show", "item PackageItem 1", "show", "key escape", "show" }).ToArray()));

				// Six stars open LAKE, marked new until it is entered; two of 13 levels read 15%.
				Assert.Contains("completeStateText: 15% completed", Pack(screens[0], "CLASSIC"));
				// LAKE's 12 stars are three for each of its four levels.
				Assert.Contains("starCount: 0/12\n", Pack(screens[0], "LAKE"));
				Assert.Contains("completeStateText: 0% completed\n", Pack(screens[0], "LAKE"));
				Assert.Contains("badge: badge_new\n", Pack(screens[0], "LAKE"));
				Assert.DoesNotContain("unlock", Pack(screens[0], "LAKE"));
				Assert.Contains("unlockConditionText: 20 to unlock", Pack(screens[0], "MOUNTAIN"));
				Assert.Contains("PackageScene/totalStarCount: 6", screens[0]);
				Assert.Contains("packageNameText: LAKE", screens[1]);
				Assert.DoesNotContain("badge_new", screens[2]);

				// A purchase record opens MOUNTAIN without its 20 stars; FIRE stays locked.
				game.Seed("wallet", "{\"mountain_package\":1}");
				// The wallet record was appended after the last run, so it takes effect from this
				// run on.
				string list = Game.Screens(game.Run("tap OnClickStart", "show"))[0];
				Assert.Contains("completeStateText: 0% completed\n", Pack(list, "MOUNTAIN"));
				Assert.DoesNotContain("unlock", Pack(list, "MOUNTAIN"));
				Assert.Contains("unlockConditionText: 30 to unlock", Pack(list, "FIRE"));
			}
		}

		[Fact]
		public void LevelSceneOpensOnTheLastPlayedLevelsPage()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);

				// The last played level 13 is on the second page, with its best time and two stars.
				game.Seed("pack_0", "{\"isLocked\":false,\"lastLevelIndex\":12}",
					"level_0_12", "{\"isOpened\":true,\"earnedStar\":2,\"clearCount\":1,\"bestTime\":75}");
				// lastLevelIndex 12 is the 13th level, on page two. bestTime 75 seconds prints as
				// 01:15, and earnedStar 2 leaves star3 on the d sprite.
				string[] screens = Game.Screens(game.Run("tap OnClickStart", "item PackageItem 0", "show"));
				Assert.Contains("pageCountText: 2/2", screens[0]);
				Assert.Contains("page1/LevelItem/bestTime: Best 01:15", screens[0]);
				Assert.Contains("star2: top_star_n\n  sprite _SceneRoot/LevelScene/pager/pageRoot/page1/LevelItem/star3: top_star_d", screens[0]);

				// A cleared last played level opens the one after it.
				game.Seed("pack_0", "{\"isLocked\":false,\"lastLevelIndex\":4}",
					"level_0_4", "{\"isOpened\":true,\"earnedStar\":1,\"clearCount\":1,\"bestTime\":40}",
					"level_0_5", "{\"isOpened\":false}");
				// The later pack_0 record wins, so index 4 puts the pager on page one. level_0_5
				// is seeded closed, yet LevelItem 5 starts CLASSIC-6 because level_0_4 is cleared.
				screens = Game.Screens(game.Run("tap OnClickStart", "item PackageItem 0", "show", "item LevelItem 5", "show"));
				Assert.Contains("pageCountText: 1/2", screens[0]);
				Assert.Contains("matchablePair: CLASSIC-6", screens[1]);
			}
		}

		[Fact]
		public void UpdateNoticeOnlyAfterTheVersionChanged()
		{
			using (var game = new Game())
			{
				// Before the tutorial is cleared a new version starts the tutorial again, and no notice.
				game.RunWith("1.0", "show");
				// The tutorial is still unwon under 1.0, so 1.1 opens its PlayScene with no
				// UpdatePopup.
				Assert.Contains("scene: PlayScene\npopups: \n", game.RunWith("1.1", "show"));

				game.RunWith("1.1", Game.WinTutorial);
				Assert.Contains("scene: MainScene\npopups: \n", game.RunWith("1.1", "show"));
				// Going from 1.1 to 1.2 opens UpdatePopup. OK closes it, and another 1.2 run shows
				// no popup.
				string[] screens = Game.Screens(game.RunWith("1.2", "show", "tap OnClickOK", "show"));
				Assert.StartsWith("MainScene\npopups: UpdatePopup\n", screens[0]);
				Assert.StartsWith("MainScene\npopups: \n", screens[1]);
				Assert.Contains("scene: MainScene\npopups: \n", game.RunWith("1.2", "show"));
			}
		}
	}
}
