/*
 * DailyChallenge stands for one calendar day and builds a PlayerPrefs key from its date.
 * DailyChallengeManager fills a static list with one DailyChallenge per day, for a run of
 * consecutive months from a start month. It looks them up by month, or by month and day.
 * Initialize must run first, because it creates the calendar used by InitMonth and
 * GetDayChallenge.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class DailyChallenge
{
	const string PREFIX = "DAILY_";

	public enum STATE
	{
		UNSOLVED,
		CLEARED
	}
	public event Action<DailyChallenge> OnClearDailyChallenge;
	int year;
	int month;
	int day;
	string key;

	public int Year
	{
		get
		{
			return year;
		}
	}
	public int Month
	{
		get
		{
			return month;
		}
	}
	public int Day
	{
		get
		{
			return day;
		}
	}
	public string Key
	{
		get
		{
			return key;
		}
	}
	public DailyChallenge.STATE State
	{
		get
		{
			return DailyChallenge.STATE.UNSOLVED;
		}
		set
		{

		}
	}
	public bool IsCleared
	{
		get
		{
			return State == STATE.CLEARED;
		}
	}
	/// <summary>
	/// Compares against the device's local date.
	/// </summary>
	public bool IsToday
	{
		get
		{
			DateTime now = DateTime.Now;
			return (now.Year == year) && (now.Month == month) && (now.Day == day);
		}
	}

	public void Init(int _year, int _month, int _day)
	{
		year = _year;
		month = _month;
		day = _day;
		// Year is padded to four digits and month and day to two, so year 999, month 1, day 2
		// gives "DAILY_09990102".
		key = string.Format("{0}{1:0000}{2:00}{3:00}", PREFIX, _year, _month, _day);
	}

	public void Reset()
	{
		// Init must run first so that key is set.
		PlayerPrefs.SetInt(key, (int)STATE.UNSOLVED);
	}
}

public class DailyChallengeManager
{
	static Calendar calendar;
	static int currentYear;
	/// <summary>
	/// Initialize adds to this list without clearing it, so a second call adds each day again.
	/// </summary>
	static List<DailyChallenge> dcList = new List<DailyChallenge>();

	static bool isLoopable = false;
	static void InitMonth(DateTime targetMonth)
	{
		Debugger.Assert(calendar != null, "DailyChallengeManager.InitMonth - Calendar instance is null");
		// GregorianCalendar supplies the month length, including 29 days for February in leap
		// years.
		int dailyCount = calendar.GetDaysInMonth(targetMonth.Year, targetMonth.Month);
		for (int i = 0; i < dailyCount; i++)
		{
			DailyChallenge dc = new DailyChallenge();
			dc.Init(targetMonth.Year, targetMonth.Month, i + 1);
			dcList.Add(dc);
		}
	}
	/// <summary>
	/// AddMonths carries into the next year, so a start month of 11 with monthDuration 3 covers
	/// November, December and January. currentYear stays at the start year.
	/// </summary>
	public static void Initialize(int startYear, int startMonth, int monthDuration = 12, bool wantLoop = false)
	{
		calendar = new GregorianCalendar();

		DateTime startDate = new DateTime(startYear, startMonth, 1);
		currentYear = startYear;
		isLoopable = wantLoop;
		for (int i = 0; i < monthDuration; i++)
		{
			DateTime targetDate = startDate.AddMonths(i);
			InitMonth(targetDate);
		}
	}
	public static List<DailyChallenge> GetMonthlyChallenges(int month)
	{
		Debugger.Assert(dcList != null, "daily challenge list is null");
		// Filters by month only, so with more than twelve months the days of the same month in
		// different years are all returned.
		return dcList.FindAll((dc) => { return dc.Month == month; });
	}
	public static DailyChallenge GetDayChallenge(int month, int day)
	{
		Debugger.Assert(dcList != null, "daily challenge list is null");
		// The length check uses currentYear, the start year. Find returns the first match, or null
		// if none.
		Debugger.Assert(calendar.GetDaysInMonth(currentYear, month) >= day, "parameter day is larger than actual month's length");
		return dcList.Find((dc) => { return dc.Month == month && dc.Day == day; });
	}
}
