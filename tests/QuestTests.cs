using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// Quests tracked from the start, paid when achieved, listed in QuestScene.
	/// </summary>
	public class QuestTests
	{
		const string FirstHint = "titleText: Trade\\n: nothing in life is free.";
		const string TenHints = "titleText: I don't need Stars.";
		const string FirstShuffle = "titleText: In the Name of Heaven!";
		const string TenShuffles = "titleText: My eye is a bit out today.";
		const string HowToPlay = "titleText: Every nook and cranny";
		const string Idle = "titleText: Hello, is anybody there?";
		const string Rated = "titleText: Did I tell you how much\\nI love you?";
		const string Stars100 = "titleText: Twinkle Twinkle\\nLittle Star";

		/// <summary>
		/// Wins the fixed first board (the tutorial) and goes on to the next level.
		/// </summary>
		static readonly string[] PastTutorial = Game.Join(Game.WinTutorial, "tap OnClickNext", "wait 3");

		static readonly string[] InProgressTab = { "scene QuestScene", "show" };
		static readonly string[] CompletedTab = { "scene QuestScene", "tap OnToggleTap completeTap", "show" };

		static string[] Repeat(int times, params string[] commands)
		{
			return Enumerable.Repeat(commands, times).SelectMany(c => c).ToArray();
		}

		static int Paid(string output)
		{
			return Regex.Matches(output, @"Wallet : coin \+10").Count;
		}

		static string LastScreen(string output)
		{
			return output.Substring(output.LastIndexOf("scene: "));
		}

		[Fact]
		public void HintInPlayAchievesFirstHintQuest()
		{
			using (var game = new Game())
			{
				string output = game.Run(Game.Join(PastTutorial, "tap OnClickHint", CompletedTab));
				string screen = LastScreen(output);
				Assert.Contains("scene: QuestScene", screen);
				Assert.Contains(FirstHint, screen);
				Assert.Contains("progressText: 1/1", screen);
				Assert.Contains("newBadge: badge_new", screen);
				Assert.Contains("CoinUI/txtCoin: 10", screen);
				Assert.Equal(1, Paid(output));
			}
		}

		[Fact]
		public void EachEventReachesItsQuestOnceAndPaysOnce()
		{
			using (var game = new Game())
			{
				// Two hints, two shuffles and How to Play read twice: three quests, each paid once.
				string output = game.Run(Game.Join(PastTutorial,
					Repeat(2, "tap OnClickHint", "tap OnClickShuffle", "wait 1"),
					Repeat(2, "tap OnClickPause", "tap OnClickHowToPlay", "tap OnClickClose", "tap OnClickPlay"),
					CompletedTab));
				string screen = LastScreen(output);
				Assert.Equal(3, Paid(output));
				Assert.Contains("CoinUI/txtCoin: 30", screen);
				Assert.Contains(FirstHint, screen);
				Assert.Contains(FirstShuffle, screen);
				Assert.Contains(HowToPlay, screen);
				Assert.DoesNotContain(TenHints, screen);
				Assert.DoesNotContain(TenShuffles, screen);
				Assert.DoesNotContain(Idle, screen);
			}
		}

		[Fact]
		public void TenHintsAndShufflesCountPerGame()
		{
			using (var game = new Game())
			{
				// Nine of each in one game, nine in the next: only the first-use quests pay.
				string[] nine = Repeat(9, "tap OnClickHint", "tap OnClickShuffle", "wait 1");
				string output = game.Run(Game.Join(PastTutorial, nine,
					"tap OnClickPause", "tap OnClickRestart", "tap OnClickYes", "wait 3", nine, "show"));
				Assert.Equal(2, Paid(output));
				Assert.Contains("CoinUI/txtCoin: 20", LastScreen(output));

				// The tenth in a game pays both ten-in-a-game quests, and the board's counter shows it.
				output = game.Run(Game.Join(Game.PlayLevel(0, 1), "wait 3",
					Repeat(10, "tap OnClickHint", "tap OnClickShuffle", "wait 1"), "show", CompletedTab));
				Assert.Equal(2, Paid(output));
				Assert.Contains("PlayOverlay/topUIRoot/CoinUI/txtCoin: 40", Game.Screens(output)[^2]);
				Assert.Contains(TenHints, LastScreen(output));
				Assert.Contains(TenShuffles, LastScreen(output));
				Assert.Contains("CoinUI/txtCoin: 40", LastScreen(output));
			}
		}

		[Fact]
		public void AchievedQuestsAreRestoredAfterARestart()
		{
			using (var game = new Game())
			{
				game.Run(Game.Join(PastTutorial, "tap OnClickHint", CompletedTab));

				// Next start: the hint quest is still done and seen, a new hint pays nothing, rating pays once.
				string output = game.Run(Game.Join("tap OnClickRate", "tap OnClickRate",
					Game.PlayLevel(0, 1), "wait 3", "tap OnClickHint", CompletedTab));
				string screen = LastScreen(output);
				Assert.Equal(1, Paid(output));
				Assert.Contains(FirstHint, screen);
				Assert.Contains(Rated, screen);
				Assert.Contains("descText: Rate the game.", screen);
				Assert.Single(Regex.Matches(screen, "newBadge: badge_new"));
				Assert.Contains("CoinUI/txtCoin: 20", screen);

				output = game.Run(InProgressTab);
				Assert.DoesNotContain(FirstHint, output);
				Assert.DoesNotContain(Rated, output);
				Assert.DoesNotContain("badge_new", output);
			}
		}

		[Fact]
		public void IdleMinutePaysOnlyAfterAMinuteOfPlayWithNoTileTap()
		{
			using (var game = new Game())
			{
				// A tile tap restarts the minute; a paused minute is not play.
				string output = game.Run(Game.Join(PastTutorial, "wait 50", "tile 0 0 0", "wait 50",
					"tap OnClickPause", "wait 70", "tap OnClickPlay", InProgressTab));
				Assert.Equal(0, Paid(output));
				Assert.Contains(Idle, output);
				Assert.Contains("descText: ???", output);

				output = game.Run(Game.Join(Game.PlayLevel(0, 1), "wait 61", "wait 61", CompletedTab));
				Assert.Equal(1, Paid(output));
				Assert.Contains(Idle, LastScreen(output));
				Assert.Contains("descText: No input over a minute in a game.", LastScreen(output));
			}
		}

		[Fact]
		public void StarTotalQuestPaysWhenAClearReachesIt()
		{
			using (var game = new Game())
			{
				// A player with 97 stars from other packs; winning the first board brings 3 more.
				Directory.CreateDirectory(game.DataPath);
				string record = "s\tlevel_{0}_{1}\t{{\"isOpened\":true,\"earnedStar\":{2},\"clearCount\":1,\"bestTime\":10,\"continueCount\":0,\"key\":\"level_{0}_{1}\"}}\n";
				File.WriteAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"), string.Concat(Enumerable.Range(0, 33)
					.Select(i => string.Format(record, 1 + i / 4, i % 4, i < 32 ? 3 : 1))));

				// Winning it again keeps the total and pays nothing more; the tutorial's own hints count for nothing.
				string output = game.Run(Game.Join(Game.WinTutorial, "tap OnClickReplay", "wait 3", PastTutorial, CompletedTab, "tap OnToggleTap inProgressTap", "show"));
				Assert.Equal(1, Paid(output));
				string completed = output.Substring(output.IndexOf("scene: QuestScene"));
				completed = completed.Substring(0, completed.IndexOf("scene: ", 1));
				Assert.Contains(Stars100, completed);
				Assert.Contains("progressText: 100/100", completed);
				string inProgress = LastScreen(output);
				Assert.DoesNotContain(Stars100, inProgress);
				Assert.Contains("progressText: 100/500", inProgress);
				Assert.Contains(FirstHint, inProgress);
			}
		}
	}
}
