/*
 * Drives the host through Game to check losing CLASSIC-2 and saving a board in mid-play. Each test
 * starts from a fresh data folder and wins the tutorial so the level can be reached, then plays it
 * with fixed taps. The shared arrays build on one another: NextLevel follows WinTutorial, and Lose
 * or ClearUpperRow follow NextLevel or a Replay. Several tests run the host more than once on the
 * same folder, so each run starts from what the run before it saved.
 */
using System.Linq;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// A level lost, and a board saved and resumed. Level CLASSIC-2 (pack 0, level 1) has fixed faces:
	/// after its forced pair of 28s, pairing the lower row's two 10s leaves no free pair.
	/// </summary>
	public class LossResumeTests
	{
		/// <summary>
		/// Taps Next on the tutorial's clear popup and gives the next board three seconds before
		/// any tile is tapped.
		/// </summary>
		static readonly string[] NextLevel = { "tap OnClickNext", "wait 3" };

		/// <summary>
		/// Matches the lower row's end tiles, the 28s, then its two 10s, leaving the upper row as
		/// 10, 10, 19, 19, the faces asserted further down.
		/// </summary>
		static readonly string[] Lose = { "tile 0 2 0", "tile 6 2 0", "tile 2 2 0", "tile 4 2 0", "wait 2" };

		// After a continue the upper row is shuffled so that its ends pair, then its middle.
		static readonly string[] ClearUpperRow = { "tile 0 0 0", "tile 6 0 0", "tile 2 0 0", "tile 4 0 0", "wait 2" };

		/// <summary>
		/// Keeps only the tile lines, cut to their first six words, "tile x y layer face N", so two
		/// boards compare by layout and faces and not by each tile's state.
		/// </summary>
		static string[] Faces(string output)
		{
			return output.Split('\n').Where(l => l.StartsWith("tile ")).Select(l => string.Join(" ", l.Split(' ').Take(6))).ToArray();
		}

		[Fact]
		public void LostBoardOffersContinueThenGiveUpShowsFailPopupAndCloseOpensThePack()
		{
			using (var game = new Game())
			{
				// The three show commands give s[0], s[1] and s[2] in turn: the board just lost,
				// the board after giving up, and the scene a second after Close.
				string[] s = Game.Screens(game.Run(Game.Join(Game.WinTutorial, NextLevel, Lose, "show", "tap OnClickGiveUp", "show", "tap OnClickClose", "wait 1", "show")));

				Assert.Contains("popups: ContinuePopup", s[0]);
				Assert.Contains("ContinuePopup/buttonsWithAd: continue_btn_ad", s[0]);
				Assert.DoesNotContain("buttonsWithNoAd", s[0]);

				Assert.Contains("popups: FailPopup", s[1]);
				Assert.Contains("FailPopup/clearTimeText: 00:0", s[1]);
				Assert.Contains("FailPopup/bestTimeText: --", s[1]);
				// The doubled backslash matches a backslash and an n printed as two characters,
				// not a line break.
				Assert.Contains("FailPopup/mileStoneText: No Items\\n& In 00:30", s[1]);

				Assert.StartsWith("LevelScene", s[2]);
				Assert.Contains("packageNameText: CLASSIC", s[2]);
			}
		}

		[Fact]
		public void ContinueByVideoOrFreeShufflesAndPlayGoesOnAndAClearedLevelShowsItsBestOnFail()
		{
			using (var game = new Game())
			{
				// Six shows: after each continue (s[0], s[2]), after each upper-row clear (s[1],
				// s[3]), after giving up on the third loss (s[4]) and after replaying (s[5]). The
				// level has been cleared twice before the third loss, so s[4] has a best time to
				// show.
				string output = game.Run(Game.Join(Game.WinTutorial, NextLevel, Lose, "tap OnClickShowAd", "wait 3", "show", ClearUpperRow, "show",
					"tap OnClickReplay", "wait 3", Lose, "tap OnClickFree", "wait 3", "show", ClearUpperRow, "show",
					"tap OnClickReplay", "wait 3", Lose, "tap OnClickGiveUp", "show", "tap OnClickReplay", "wait 3", "show", "board"));
				string[] s = Game.Screens(output);

				Assert.Contains("[ads] rewarded video 'videoReward' watched to the end", output);
				foreach (int i in new[] { 0, 2 })
				{
					Assert.Contains("popups: \n", s[i]);
					Assert.Contains("star3: top_star_n", s[i]);
					Assert.Contains("popups: ClearPopup", s[i + 1]);
				}

				Assert.Contains("popups: FailPopup", s[4]);
				Assert.Matches(@"FailPopup/bestTimeText: \d\d:\d\d", s[4]);

				Assert.Contains("popups: \n", s[5]);
				Assert.Contains("matchablePair: CLASSIC-2", s[5]);
				// Eight tile lines: Replay prints the whole board again, the two rows of four that
				// Lose and ClearUpperRow tap.
				Assert.Equal(8, Faces(s[5]).Count(f => !f.EndsWith("MATCHED")));
			}
		}

		[Fact]
		public void BoardLeftDuringPlayResumesOnTheNextStartWithItsTimeAndStars()
		{
			using (var game = new Game())
			{
				// Left at the goal's very second, the star the goal took is not taken again.
				string left = game.Run(Game.Join(Game.WinTutorial, NextLevel, "tile 0 2 0", "tile 6 2 0", "wait 27", "show", "pause"));
				// NextLevel's three seconds and the 27 here add up to the 00:30 checked.
				Assert.Contains("playTime: 00:30", left);
				Assert.Contains("star3: top_star_d", left);
				// A second run on the same folder: Start meets the saved board's popup, Yes brings
				// the board back, and three seconds later its clock has moved on from 00:30.
				string[] s = Game.Screens(game.Run("tap OnClickStart", "show", "tap OnClickYes", "show", "wait 3", "show", "board"));

				Assert.Contains("popups: BoardContinuePopup", s[0]);
				// The saved time shows as soon as the board is back, before its clock runs.
				Assert.Contains("playTime: 00:30\n", s[1]);
				Assert.StartsWith("PlayScene", s[2]);
				Assert.Contains("matchablePair: CLASSIC-2", s[2]);
				Assert.Contains("star2: top_star_n", s[2]);
				Assert.Contains("star3: top_star_d", s[2]);
				Assert.Matches(@"playTime: 00:3[1-4]", s[2]);
				Assert.Contains("missionText: No Items\n", s[2]);
				// The 28s at the lower row's ends are gone. The six tiles left must come in this
				// order, since the arrays are compared element by element.
				Assert.Equal(new[] { "tile 0 0 0 face 10", "tile 2 0 0 face 10", "tile 4 0 0 face 19", "tile 6 0 0 face 19", "tile 2 2 0 face 10", "tile 4 2 0 face 10" }, Faces(s[2]));
			}
		}

		[Fact]
		public void SavedBoardKeepsItsPackAcrossRestartsCancelKeepsItAndNewDropsIt()
		{
			using (var game = new Game())
			{
				// Six stars open LAKE, and its third level is open.
				game.Run(Game.WinTutorial);
				game.Seed("level_0_1", "{\"isOpened\":true,\"earnedStar\":3,\"clearCount\":1,\"bestTime\":20}", "level_1_2", "{\"isOpened\":true}");
				// Plays the seeded LAKE-3 and pauses the app, which saves its twelve tiles.
				string saved = game.Run(Game.Join(Game.PlayLevel(1, 2), "wait 3", "board", "pause"));
				// The second Start and its Yes rely on Close having left the saved board in place
				// while returning to MainScene.
				string resumed = game.Run("tap OnClickStart", "tap OnClickClose", "show", "tap OnClickStart", "tap OnClickYes", "wait 1", "show", "board", "pause");
				string[] s = Game.Screens(resumed);

				Assert.Contains("popups: \n", s[0]);
				Assert.StartsWith("MainScene", s[0]);
				Assert.Contains("matchablePair: LAKE-3", s[1]);
				Assert.Equal(12, Faces(saved).Length);
				Assert.Equal(Faces(saved), Faces(s[1]));

				// No opens PackageScene and drops the save: after Escape, Start opens PackageScene
				// with no popup, and so does the next run.
				s = Game.Screens(game.Run("tap OnClickStart", "show", "tap OnClickNo", "show", "key escape", "tap OnClickStart", "show"));
				Assert.Contains("popups: BoardContinuePopup", s[0]);
				Assert.StartsWith("PackageScene", s[1]);
				Assert.StartsWith("PackageScene", s[2]);
				Assert.Contains("popups: \n", s[2]);

				Assert.StartsWith("PackageScene", Game.Screens(game.Run("tap OnClickStart", "show"))[0]);
			}
		}

		[Fact]
		public void NoBoardIsSavedDuringTheTutorialOrWithTheContinuePopupOpen()
		{
			using (var game = new Game())
			{
				// The first pause comes on the tutorial board before any tap, so the one absence
				// of Game Saved covers both pauses.
				string output = game.Run(Game.Join("pause", "resume", Game.WinTutorial, NextLevel, Lose, "show", "pause"));
				Assert.Contains("popups: ContinuePopup", output);
				Assert.DoesNotContain("Game Saved", output);

				string[] s = Game.Screens(game.Run("tap OnClickStart", "show"));
				Assert.StartsWith("PackageScene", s[0]);
				Assert.Contains("popups: \n", s[0]);
			}
		}
	}
}
