/*
 * Drives the game with command scripts through Game.Run, reads the printed screens back, and
 * checks the tile rules directly on Tile and TileUtil. Board maps each "tile x y z face ..." line
 * to its position; Hinted, Faces and Tiles read that map. Tiles rebuilds Tile objects from it, so
 * Clearable can search for a full clearing order. Clearable changes tile states while it searches,
 * and the shuffle test joins all of these to check each dealt board.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// The start, playing a level, the hint, the shuffle and the tutorial, and the rules they
	/// rest on. The tutorial board (pack 0, level 0) has fixed faces: layer 1 holds 5, 39, 35, 37, 41, 5
	/// at x 1..11, layer 0 holds 12, 21, 21, 12 at x 2..8 under it.
	/// </summary>
	public class PlayTests
	{
		// The clear popup's Close opens the pack; its first level replays the tutorial's board as a plain level.
		static readonly string[] ReplayFirstLevel = { "tap OnClickClose", "item LevelItem 0", "wait 2" };

		/// <summary>
		/// The board printed in a part of the output: "x y z" to its face and state words.
		/// </summary>
		static Dictionary<string, string> Board(string output)
		{
			// A position printed twice keeps its last line, so callers pass one screen or one
			// slice of output per board, not a run holding several boards.
			var board = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(output, @"^tile (\d+ \d+ \d+) face (.*)$", RegexOptions.Multiline))
				board[m.Groups[1].Value] = m.Groups[2].Value;
			return board;
		}

		static string[] Hinted(string output)
		{
			// The leading space makes "hint" match a state word after the face number. Sorting
			// lets callers compare with a fixed array, such as "1 0 1" and "11 0 1" for the
			// tutorial's two end fives.
			return Board(output).Where(t => t.Value.Contains(" hint")).Select(t => t.Key).OrderBy(k => k).ToArray();
		}

		static int[] Faces(Dictionary<string, string> board, bool matched)
		{
			// The face is the first word of each value, and sorting makes two boards compare as
			// multisets. After the first pair of fives, Faces(board, true) is 5, 5 wherever they
			// sat.
			return board.Values.Where(v => v.Contains("MATCHED") == matched).Select(v => int.Parse(v.Split(' ')[0])).OrderBy(f => f).ToArray();
		}

		static List<Tile> Tiles(Dictionary<string, string> board)
		{
			var tiles = new List<Tile>();
			foreach (KeyValuePair<string, string> entry in board)
			{
				int[] at = entry.Key.Split(' ').Select(int.Parse).ToArray();
				tiles.Add(MakeTile(int.Parse(entry.Value.Split(' ')[0]), at[0], at[1], at[2]));
				// Matched is applied after Init, so a removed tile stays in the list and its
				// neighbours are judged with it matched.
				if (entry.Value.Contains("MATCHED"))
					tiles[tiles.Count - 1].Matched();
			}
			return tiles;
		}

		static Tile MakeTile(int face, int x, int y, int layer)
		{
			var tile = new Tile();
			tile.Init(face, new Point(x, y), layer, null);
			return tile;
		}

		/// <summary>
		/// Whether some order of free matching pairs removes every tile left.
		/// </summary>
		static bool Clearable(List<Tile> tiles)
		{
			// Free tiles are found afresh on each level of recursion, since removing a pair can
			// open tiles beside or under it.
			List<Tile> free = tiles.Where(t => t.State != Tile.TileState.MATCHED && TileUtil.IsTileMatchable(tiles, t)).ToList();
			if (tiles.All(t => t.State == Tile.TileState.MATCHED))
				return true;
			// Depth-first search: each pair of free tiles that match each other is removed in
			// turn, and the rest of the board is tried from there.
			for (int i = 0; i < free.Count; i++)
				for (int j = i + 1; j < free.Count; j++)
					if (TileUtil.IsTwoTileMatchable(free[i], free[j]))
					{
						free[i].Matched();
						free[j].Matched();
						bool cleared = Clearable(tiles);
						// Both tiles are reset whether or not the branch cleared, so the next pair
						// and the caller start from the same states.
						free[i].Reset();
						free[j].Reset();
						if (cleared)
							return true;
					}
			// No pair of free matching tiles led to a full clear; this includes a board whose free
			// tiles share no face.
			return false;
		}

		#region Play

		[Fact]
		public void StartLoadsToTheTutorialBoardWithTheHudHiddenAndOpensEachPacksFirstLevel()
		{
			using (var game = new Game())
			{
				string output = game.Run("show", "board");

				// IndexOf gives -1 for a missing message, so the chained comparison fails both on
				// an absent step and on steps out of order. The order is Empty, Loading at 11 %,
				// Loading at 100 %, Director, PlayScene.
				int empty = output.IndexOf("start: Empty\n"), loading = output.IndexOf("start: Loading \"Loading... 11%\"");
				int full = output.IndexOf("start: Loading \"Loading... 100%\""), play = output.IndexOf("start: Director");
				Assert.True(empty >= 0 && empty < loading && loading < full && full < play && play < output.IndexOf("scene: PlayScene"), output);
				Assert.Contains("tutorialText: Tap the two same tiles\\nto remove them.", output);
				Assert.Contains("matchablePair: CLASSIC-1", output);
				Assert.DoesNotContain("topUIRoot", output);
				Assert.Equal(new[] { "1 0 1", "11 0 1" }, Hinted(output));

				string prefs = File.ReadAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"));
				MatchCollection levels = Regex.Matches(prefs, @"level_(\d+)_(\d+)\t\{""isOpened"":(\w+)");
				MatchCollection packs = Regex.Matches(prefs, @"pack_(\d+)\t\{""isLocked"":(\w+)");
				Assert.Equal(10, packs.Count);
				Assert.True(levels.Count > 40);
				// In "level_0_9" the first number is the pack and the second the level. A fresh
				// player has each pack's level 0 opened and only pack 0 unlocked.
				Assert.All(levels, m => Assert.Equal(m.Groups[2].Value == "0" ? "true" : "false", m.Groups[3].Value));
				Assert.All(packs, m => Assert.Equal(m.Groups[1].Value == "0" ? "false" : "true", m.Groups[2].Value));
			}
		}

		[Fact]
		public void TutorialHintsEachStepAndWinningItSendsLaterStartsToMainScene()
		{
			using (var game = new Game())
			{
				// The tutorial's winning commands go in two at a time, with a board print after
				// each step. This gives five screens: the start, three steps and the clear.
				string[] s = Game.Screens(game.Run(Game.Join("show", "board", Game.WinTutorial.Take(2), "wait 1.5", "show", "board", Game.WinTutorial.Skip(2).Take(2),
					"wait 1.5", "show", "board", Game.WinTutorial.Skip(4).Take(2), "wait 1.5", "show", "board", Game.WinTutorial.Skip(6), "show")));

				Assert.Contains("Tap the two same tiles", s[0]);
				Assert.Contains("You can match 'Flower' tiles\\nalthough they look different.", s[1]);
				Assert.Equal(new[] { "3 0 1", "9 0 1" }, Hinted(s[1]));
				Assert.Contains("You can match 'Season' tiles\\nalthough they look different.", s[2]);
				Assert.Equal(new[] { "5 0 1", "7 0 1" }, Hinted(s[2]));
				Assert.Contains("Match any tile which has\\nat least one unblocked side.", s[3]);
				Assert.Empty(Hinted(s[3]));
				Assert.StartsWith("PlayScene\npopups: ClearPopup", s[4]);
				Assert.DoesNotContain("tutorialText", s[4]);

				// A second Run on the same game is a fresh start with the saved data, which now
				// goes to MainScene.
				Assert.Contains("scene: MainScene", game.Run("show"));
			}
		}

		[Fact]
		public void PlayingALevelSelectsMatchesShakesBlockedTilesCountsPairsTimesTheGoalAndWins()
		{
			using (var game = new Game())
			{
				// Taps a five, then the blocked flower at 3 0 1, then the other five. Then come
				// the flowers, the seasons, a 30 s wait and the layer-0 pairs of 12 and 21.
				string output = game.Run(Game.Join(Game.WinTutorial, ReplayFirstLevel, "show", "board", "tile 1 0 1", "board", "tile 3 0 1", "board",
					"tile 11 0 1", "wait 1.5", "show", "board", "tile 3 0 1", "tile 9 0 1", "tile 5 0 1", "tile 7 0 1", "wait 30", "show", "board",
					"tile 2 0 0", "tile 8 0 0", "tile 4 0 0", "tile 6 0 0", "wait 2", "show"));
				string[] s = Game.Screens(output);
				// Splitting on "camera zoom" and dropping the first part leaves the boards at the
				// start, after the first tap and after the blocked tap.
				string[] boards = s[0].Split("camera zoom").Skip(1).ToArray();

				Assert.Contains("matchablePair: CLASSIC-1", s[0]);
				Assert.Contains("topUIRoot/CoinUI", s[0]);
				Assert.Contains("remainCount: 1\n", s[0]);
				Assert.Contains("missionText: No Items\\n& In 00:30", s[0]);
				Assert.Matches(@"playTime: 00:0[0-3]\n", s[0]);
				Assert.Equal("1 0 1:5 11 0 1:5 2 0 0:12 3 0 1:39 4 0 0:21 5 0 1:35 6 0 0:21 7 0 1:37 8 0 0:12 9 0 1:41",
					string.Join(" ", Board(boards[0]).OrderBy(t => t.Key).Select(t => t.Key + ":" + t.Value.Split(' ')[0])));
				Assert.Equal(new[] { "1 0 1", "11 0 1" }, Board(boards[0]).Where(t => t.Value.Contains(" MATCHABLE")).Select(t => t.Key).OrderBy(k => k));
				Assert.Equal("5 MATCHABLE selected", Board(boards[1])["1 0 1"]);
				// The blocked tap shakes 3 0 1 with its two row neighbours; the printed order is
				// not fixed, so it is sorted.
				string shaking = Regex.Match(output, @"\[host\] shaking: (.*)").Groups[1].Value;
				Assert.Equal(new[] { "1 0 1", "3 0 1", "5 0 1" }, shaking.Split(", ").OrderBy(k => k));
				Assert.StartsWith("39 UNMATCHABLE", Board(boards[2])["3 0 1"]);
				Assert.Equal("5 MATCHABLE selected", Board(boards[2])["1 0 1"]);
				Assert.DoesNotContain("MATCHED", boards[2]);

				// Flowers 39 and 41 count as a pair, so the board goes on.
				Assert.Equal(new[] { 5, 5 }, Faces(Board(s[1]), true));
				Assert.Contains("remainCount: 1\n", s[1]);
				Assert.Contains("popups: \n", s[1]);

				// Seasons 35 and 37 match; past 30 s the third star goes and the goal drops its time.
				Assert.Equal(6, Faces(Board(s[2]), true).Length);
				Assert.Contains("star3: top_star_d", s[2]);
				Assert.Contains("star2: top_star_n", s[2]);
				Assert.Contains("missionText: No Items\n", s[2]);
				Assert.Matches(@"playTime: 00:3\d\n", s[2]);

				Assert.StartsWith("PlayScene\npopups: ClearPopup", s[3]);
			}
		}

		[Fact]
		public void HintMarksAFreePairAndLeavesOneStarThatTheTimeGoalDoesNotTake()
		{
			using (var game = new Game())
			{
				// One hint, then more than 30 s, shows that the time goal takes no second star
				// after the hint's loss.
				string[] s = Game.Screens(game.Run(Game.Join(Game.WinTutorial, ReplayFirstLevel, "tap OnClickHint", "wait 1", "show", "board", "wait 31", "show")));

				Assert.Equal(new[] { "1 0 1", "11 0 1" }, Hinted(s[0]));
				Assert.Contains("star1: top_star_n", s[0]);
				Assert.Contains("star2: top_star_d", s[0]);
				Assert.Contains("star3: top_star_d", s[0]);
				Assert.Contains("missionText: Complete", s[0]);
				Assert.Contains("star1: top_star_n", s[1]);
				Assert.Contains("missionText: Complete", s[1]);
			}
		}

		[Fact]
		public void ShuffleDealsTheRemainingFacesInAClearableOrderRecountsThePairsAndLeavesOneStar()
		{
			using (var game = new Game())
			{
				// CLASSIC-10 deals its 14 faces at random on three layers.
				game.Run(Game.WinTutorial);
				game.Seed("level_0_9", "{\"isOpened\":true}");
				using (var player = game.Start())
				{
					player.Do(Game.Join(Game.PlayLevel(0, 9), "wait 3"));
					player.Clear(12, "wait 1.5");
					string[] s = Game.Screens(player.Do(Game.Join("show", "board",
						Enumerable.Repeat(new[] { "tap OnClickShuffle", "wait 3", "show", "board" }, 3).SelectMany(c => c))));
					Dictionary<string, string> first = Board(s[0]);

					// At least one shuffle must move some face to another position, or a shuffle
					// that changed nothing would pass.
					Assert.Contains(s.Skip(1), screen => Board(screen).Any(t => first[t.Key].Split(' ')[0] != t.Value.Split(' ')[0]));
					foreach (string screen in s)
					{
						Dictionary<string, string> board = Board(screen);
						List<Tile> tiles = Tiles(board);
						Assert.Equal(Faces(first, false), Faces(board, false));
						Assert.Equal(first.Where(t => t.Value.Contains("MATCHED")), board.Where(t => t.Value.Contains("MATCHED")));
						Assert.True(Clearable(tiles), screen);

						// The pairs are recounted: each free tile adds half the free tiles it matches; the sum is halved.
						List<Tile> free = tiles.Where(t => t.State != Tile.TileState.MATCHED && TileUtil.IsTileMatchable(tiles, t)).ToList();
						// For two free 12s and two free 21s, each tile counts itself and its
						// partner, 2 / 2 = 1. The sum is 4, halved to 2 pairs.
						int pairs = free.Sum(t => free.Count(o => o == t || TileUtil.IsTwoTileMatchable(t, o)) / 2) / 2;
						Assert.Contains("remainCount: " + pairs + "\n", screen);
					}
					Assert.Contains("star2: top_star_d", s[3]);
					Assert.Contains("missionText: Complete", s[3]);
				}
			}
		}
		#endregion


		#region Rules

		[Fact]
		public void AnAuthoredTimeGoalShowsAndPassingItTakesOneStarOnce()
		{
			using (var game = new Game())
			{
				game.Run(Game.WinTutorial);
				game.Seed("level_0_5", "{\"isOpened\":true}");
				// Level 5's goal is 36 s. At about 32 s the third star still stands; at about 72 s
				// it is gone and the goal drops its time.
				string[] s = Game.Screens(game.Run(Game.Join(Game.PlayLevel(0, 5), "wait 2", "show", "wait 30", "show", "wait 40", "show")));

				Assert.Contains("missionText: No Items\\n& In 00:36", s[0]);
				Assert.Contains("missionText: No Items\\n& In 00:36", s[1]);
				Assert.Contains("star3: top_star_n", s[1]);
				Assert.Matches(@"playTime: 01:1\d\n", s[2]);
				Assert.Contains("star3: top_star_d", s[2]);
				Assert.Contains("star2: top_star_n", s[2]);
				Assert.Contains("missionText: No Items\n", s[2]);
			}
		}

		[Fact]
		public void AFreeTileHasNothingOnItAndOneSideOpen()
		{
			// A row of three, a fourth tile half a row lower on the right, and one on the next layer over
			// the left tile's right half and the middle tile's left half.
			Tile left = MakeTile(1, 0, 0, 0), middle = MakeTile(2, 2, 0, 0), right = MakeTile(3, 4, 0, 0), lower = MakeTile(4, 6, 1, 0);
			// Tiles are two units wide, so x 0, 2 and 4 sit edge to edge. The tile at x 6, y 1
			// overlaps the right tile's side by half a row.
			var tiles = new List<Tile> { left, middle, right, lower };
			Assert.True(TileUtil.IsTileMatchable(tiles, left));
			// Middle has a tile on both sides. Right has middle on its left and the lower tile on
			// its right.
			Assert.False(TileUtil.IsTileMatchable(tiles, middle));
			Assert.False(TileUtil.IsTileMatchable(tiles, right));
			Assert.True(TileUtil.IsTileMatchable(tiles, lower));

			left.Matched();
			Assert.True(TileUtil.IsTileMatchable(tiles, middle));

			// At x 1 on layer 1, the new tile covers middle's left half, which blocks middle even
			// with a side open.
			Tile above = MakeTile(5, 1, 0, 1);
			tiles.Add(above);
			Assert.False(TileUtil.IsTileMatchable(tiles, middle));
			Assert.True(TileUtil.IsTileMatchable(tiles, above));
			above.Matched();
			Assert.True(TileUtil.IsTileMatchable(tiles, middle));

			// At x 1 there is no room for a tile on the left, so that side is open.
			Assert.True(TileUtil.IsTileMatchable(new List<Tile> { MakeTile(1, 1, 0, 0), MakeTile(2, 3, 0, 0) }, MakeTile(1, 1, 0, 0)));
		}

		[Fact]
		public void FacesMatchByImageFlowersWithFlowersAndSeasonsWithSeasons()
		{
			// Both tiles sit side by side on one layer, so only the faces decide.
			Func<int, int, bool> match = (a, b) => TileUtil.IsTwoTileMatchable(MakeTile(a, 0, 0, 0), MakeTile(b, 2, 0, 0));
			Assert.True(match(12, 12));
			Assert.False(match(12, 13));
			// Flowers 39 through 42 pair with each other, and seasons 35 through 38 likewise; 34
			// and 43 fall outside both groups.
			Assert.True(match(39, 42));
			Assert.True(match(35, 38));
			Assert.False(match(38, 39));
			Assert.False(match(42, 43));
			Assert.False(match(34, 35));
			// Equal faces at the same x and y, on layers 0 and 1, do not pair.
			Assert.False(TileUtil.IsTwoTileMatchable(MakeTile(12, 0, 0, 0), MakeTile(12, 0, 0, 1)));
		}
		#endregion
	}
}
