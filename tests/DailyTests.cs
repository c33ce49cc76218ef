using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Mahjong.Tests
{
	/// <summary>
	/// Daily puzzles. DailyScene is opened by name; its pages are this year's months, one
	/// puzzle a day up to the 30th, and a day's faces are dealt at random (January 1st's are preset),
	/// so the board is played by reading `board` between taps.
	/// </summary>
	public class DailyTests
	{
		static readonly DateTime Today = DateTime.Today;

		/// <summary>
		/// The day played as "today": the 31st has no puzzle, so then the 30th (a past day) is played.
		/// </summary>
		static readonly int Day = Math.Min(Today.Day, 30);

		static readonly string TodayBadge = Day == Today.Day ? "badge_gold" : "badge_silver";

		static string MonthName(int month)
		{
			return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
		}

		[Fact]
		public void PlayTodayWinShowsDailyClearPopupAndCloseReturnsWithTheDayCleared()
		{
			using (var game = new Game())
			using (var player = game.Start())
			{
				string month = MonthName(Today.Month);
				string entered = player.Do("scene DailyScene", Day == Today.Day ? "show" : "item DayItem 29", "show");
				Assert.Contains("DailyScene/monthName: " + month, entered);
				Assert.DoesNotContain("startBtnBlocker", entered);

				player.Do("tap OnClickPlay");
				Assert.Contains("PlayScene/matchablePair: " + month + "-" + Day, player.Do("show"));

				player.Win();
				string clear = player.Do("show");
				Assert.Contains("popups: DailyClearPopup", clear);
				Assert.Contains("DailyClearPopup/pieceImage: DAILY" + (Today.Month - 1) + "/" + (Day - 1), clear);
				Assert.Matches(@"DailyClearPopup/clearTimeText: 00:\d\d", clear);
				Assert.Matches(@"DailyClearPopup/bestTimeText: 00:\d\d", clear);

				string back = player.Do("tap OnClickClose", "show");
				Assert.Contains("scene: DailyScene", back);
				Assert.Contains("DailyScene/monthName: " + month, back);
				Assert.Contains("DayItem/clearMark: " + TodayBadge, back);
				Assert.Contains("DailyPiece/pieceImage: DAILY" + (Today.Month - 1) + "/" + (Day - 1), back);
				Assert.Contains("DailyScene/startText: Replay!", back);
			}
		}

		[Fact]
		public void PagesAreThisYearsMonthsWithTheirDaysAndPiecesPastTheMonthShown()
		{
			using (var game = new Game())
			using (var player = game.Start())
			{
				player.Do("scene DailyScene");
				player.Do(Enumerable.Repeat("tap OnClickLeft", Today.Month - 1).ToArray());
				for (int month = 1; month <= 12; month++)
				{
					string page = player.Do("show");
					int days = DateTime.DaysInMonth(Today.Year, month);
					Assert.Contains("DailyScene/monthName: " + MonthName(month), page);
					Assert.Contains("DailyScene/yearTxt: " + Today.Year, page);
					Assert.Equal(days, page.Split('\n').Count(l => l.Contains("DayItem/dayText")));
					// Pieces 29 and 30 need no clear in a shorter month; the others stay locked.
					Assert.Equal(Math.Max(0, 30 - days), page.Split('\n').Count(l => l.Contains("DailyPiece/pieceImage")));
					Assert.Equal(month > 1, page.Contains("DailyScene/leftBtn"));
					Assert.Equal(month < 12, page.Contains("DailyScene/rightBtn"));
					// A 31st has no puzzle.
					if (days == 31)
						Assert.Contains("DayItem 30 takes no touch", player.Do("item DayItem 30"));
					player.Do("tap OnClickRight");
				}
			}
		}

		[Fact]
		public void TodayIsPickedOnEntryPastDaysPlayAfterAVideoLaterDaysTakeNoTouch()
		{
			using (var game = new Game())
			using (var player = game.Start())
			{
				string entered = player.Do("scene DailyScene", "show");
				if (Today.Day <= 30)
				{
					Assert.DoesNotContain("startIcon", entered);
					// Picking the picked day again drops it: Play is blocked and does nothing.
					string dropped = player.Do("item DayItem " + (Today.Day - 1), "tap OnClickPlay", "show");
					Assert.Contains("DailyScene/startBtnBlocker: input_blocker", dropped);
					Assert.Contains("scene: DailyScene", dropped);
				}

				// A later day: tomorrow, else next month's 1st.
				if (Today.Day < 30)
					Assert.Contains("takes no touch", player.Do("item DayItem " + Today.Day));
				else if (Today.Month < 12)
					Assert.Contains("takes no touch", player.Do("tap OnClickRight", "item DayItem 0", "tap OnClickLeft"));

				// A past day: this month's 1st, else last month's.
				if (Today.Day == 1 && Today.Month == 1)
					return;
				DateTime past = new DateTime(Today.Year, Today.Day > 1 ? Today.Month : Today.Month - 1, 1);
				if (past.Month < Today.Month)
					player.Do("tap OnClickLeft");
				string picked = player.Do("item DayItem 0", "show");
				Assert.Contains("DailyScene/startIcon: icon_video", picked);
				Assert.DoesNotContain("startBtnBlocker", picked);
				string played = player.Do("tap OnClickPlay", "show");
				Assert.Contains("[ads] rewarded video 'videoReward' watched to the end", played);
				Assert.Contains("PlayScene/matchablePair: " + MonthName(past.Month) + "-" + past.Day, played);
			}
		}

		/// <summary>
		/// January 1st's board has preset faces: once its tiles have landed, matching the lower row's
		/// ends and then its middle leaves no free pair.
		/// </summary>
		static readonly string[] DeadEnd = { "wait 1", "tile 0 2 0", "tile 6 2 0", "tile 2 2 0", "tile 4 2 0", "wait 2", "show" };

		[Fact]
		public void JanuaryFirstDeadEndShowsDailyFailPopupWithTheBestTimeOnceWonAndCloseReturns()
		{
			using (var game = new Game())
			using (var player = game.Start())
			{
				player.Do(Game.Join("scene DailyScene", Enumerable.Repeat("tap OnClickLeft", Today.Month - 1),
					Today.Month == 1 && Today.Day == 1 ? "show" : "item DayItem 0", "tap OnClickPlay"));
				string lost = player.Do(DeadEnd);
				Assert.Contains("popups: DailyFailPopup", lost);
				Assert.Matches(@"DailyFailPopup/clearTimeText: 00:\d\d", lost);
				Assert.Contains("DailyFailPopup/bestTimeText: --", lost);

				string back = player.Do("tap OnClickClose", "show");
				Assert.Contains("scene: DailyScene", back);
				Assert.Contains("DailyScene/monthName: " + MonthName(1), back);

				player.Do("tap OnClickPlay");
				player.Win();
				string best = Regex.Match(player.Do("show"), @"DailyClearPopup/bestTimeText: (00:\d\d)").Groups[1].Value;
				Assert.NotEmpty(best);
				player.Do("tap OnClickClose", "tap OnClickPlay");
				Assert.Contains("DailyFailPopup/bestTimeText: " + best, player.Do(DeadEnd));
			}
		}

		[Fact]
		public void ClearOnTheDayIsGoldOthersSilverAndTheLastDayOfAMonthCompletesItOnce()
		{
			using (var game = new Game())
			{
				// Every other puzzle of this month is already cleared.
				Directory.CreateDirectory(game.DataPath);
				File.WriteAllText(Path.Combine(game.DataPath, "PlayerPrefs.txt"), string.Concat(Enumerable.Range(0, 30).Where(d => d != Day - 1)
					.Select(d => string.Format("s\tdaily_{0}_{1}\t{{\"clearCount\":1,\"key\":\"daily_{0}_{1}\"}}\n", Today.Month - 1, d))));
				using (var player = game.Start())
				{
					player.Do("scene DailyScene", Day == Today.Day ? "show" : "item DayItem 29", "tap OnClickPlay");
					player.Win();
					Assert.Contains("popups: DailyClearPopup > DailyPackageClearPopup", player.Do("show"));

					string back = player.Do("tap OnClickOK", "tap OnClickClose", "show");
					Assert.Contains("DailyPaint/badge: daily_complete_badge", back);
					Assert.Contains("DayItem/clearMark: " + TodayBadge, back);
					Assert.Equal(Day == Today.Day ? Day - 1 : 30, back.Split('\n').Count(l => l.Contains("clearMark: badge_silver")));

					// A month is completed once.
					player.Do("tap OnClickPlay");
					player.Win();
					string again = player.Do("show");
					Assert.Contains("popups: DailyClearPopup", again);
					Assert.DoesNotContain("DailyPackageClearPopup", again);
				}
				using (var player = game.Start())
				{
					string later = player.Do("scene DailyScene", "show");
					Assert.Contains("DayItem/clearMark: " + TodayBadge, later);
					Assert.Contains("DailyPaint/badge: daily_complete_badge", later);
				}
			}
		}
	}
}
