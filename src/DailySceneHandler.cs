/*
 * Drives the daily puzzle screen: one scroll page per daily pack, a 31-cell month calendar under
 * the page, and a start button for the chosen day. OnEnterScene fills the cell pool first, then
 * SetupPager builds or refreshes the pages, lays out the month and preselects a day. Later page
 * swipes repeat the layout through OnChangedPage. The selected DayItem, currentPaint and the start
 * button are kept in step, since a day's Index doubles as the piece index on the paint. Leaving
 * follows the scene recorded on entry, and Play may route through a rewarded video first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using PriveLio;
using PriveLio.Context;
using PriveLio.Diagnostics;

public class DailySceneHandler : MonoBehaviour, IGameScene, IScrollLevel
{
    /// <summary>
    /// Where the scene was entered from; it decides what OnEnterScene reads from its parameter
    /// array and where Back returns.
    /// </summary>
    public enum PrevScene 
    {
        NORMAL,
        LEVEL,
        PLAY
    }

    [SerializeField] private Camera cam;
    [SerializeField] private GameObject curtain;
    [SerializeField] private tk2dUIScrollPage pager;
    [SerializeField] private GameObject paints;
    [SerializeField] private GameObject calendarRoot;

    [SerializeField] private GameObject startBtnBlocker;
    [SerializeField] private tk2dTextMesh startText;
    [SerializeField] private GameObject startIcon;
    [SerializeField] private ParticleSystem startBtnEffect;

    [SerializeField] private GameObject rightBtn;
    [SerializeField] private GameObject leftBtn;
    [SerializeField] private tk2dTextMesh monthName;
    [SerializeField] private tk2dTextMesh yearTxt;

    private PrevScene prevScene;

    /// <summary>
    /// Calendar grid layout in local units: column 0, row 0 sits at (START_X, START_Y), columns
    /// step right by GAP_X and rows step down by GAP_Y.
    /// </summary>
    private const float DAY_ITEM_GAP_X = 1.4f;
    private const float DAY_ITEM_GAP_Y = 0.85f;
    private const float DAY_ITEM_START_X = -4.2f;
    private const float DAY_ITEM_START_Y = 2.9f;

    /// <summary>
    /// Paint of the shown page; set to null whenever the selection is reset on leave or page
    /// change.
    /// </summary>
    private DailyPaint currentPaint;
    /// <summary>
    /// The selected day cell, or null; while set, the piece with its Index is also selected on
    /// currentPaint.
    /// </summary>
    private DayItem currentSelected;

    private bool isFromLevelScene = false;
    /// <summary>
    /// Pack and level passed in from the level scene, handed back unchanged by Back.
    /// </summary>
    private int levelScenePack;
    private int levelSceneLastLevel;

    /// <summary>
    /// Used only for month length and first weekday, so the layout follows Gregorian rules whatever
    /// the current culture is.
    /// </summary>
    private Calendar calendar = new GregorianCalendar();

    /// <summary>
    /// Thirty-one pooled cells, created once and reused for every month; cells past the month's
    /// length stay hidden.
    /// </summary>
    private List<DayItem> dayItems = new List<DayItem>();

    public Transform uiTr;
    
    private CoinUIControl coinUi;

    #region BASE IGameScene
    public void DoDataExchange ()
    {
    }

    /// <summary>
    /// Defaults to today's cell (day of month minus one, so the 1st is index 0) on the current
    /// daily month page. An object[] parameter overrides this: element 0 is a PrevScene, LEVEL adds
    /// the pack and last level to remember for Back, and PLAY adds the page and day index to
    /// reopen. With any other parameter prevScene keeps the value it already had.
    /// </summary>
    public void OnEnterScene (object param)
    {
        if (!BMSoundHelper.IsPlaying("bgm_main"))
            BMSoundHelper.PlayBGM("bgm_main", 0, true, true);

        Director.isDailyAd = false;
        isFromLevelScene = false;
        // Must run before SetupPager, which lays out and selects cells from dayItems.
        PrepareCalendar();
		
        int dayIndex = CommonFunc.Today.Day - 1;

        int currentPageIndex = CommonFunc.GetCurrentDailyMonth();

        if(param != null)
        {
            if(param is object[])
            {
                object[] p = (object[])param;
                prevScene = (PrevScene)p[0];

                if(prevScene == PrevScene.LEVEL)
                {
                    levelScenePack = (int)p[1];
                    levelSceneLastLevel = (int)p[2];
                }
                else if(prevScene == PrevScene.PLAY)
                {
                    currentPageIndex = (int)p[1];
                    dayIndex = (int)p[2];
                }
            }
        }

        SetupPager(currentPageIndex, dayIndex);
    }

    /// <summary>
    /// The Count check makes this run once per handler, so re-entering the scene neither adds cells
    /// nor subscribes OnClickDay twice.
    /// </summary>
    void PrepareCalendar()
    {
        if(dayItems.Count == 0)
        {
            for (int i = 0; i < 31; i++)
            {
                DayItem dayItem = BMPool.GetItem("DayItem", calendarRoot.transform).GetComponent<DayItem>();
                dayItem.onClickDay += OnClickDay;
                dayItem.gameObject.SetActive(false);

                dayItems.Add(dayItem);
            }
        }
    }

    /// <summary>
    /// Selects through OnClickDay, so it also updates the paint and the start button; currentPaint
    /// and the cell's data must already be set.
    /// </summary>
    private void SelectDay(int index)
    {
        DayItem day = dayItems[index];

        // A day past the pack's levels (the 31st) has no puzzle to pick.
        if (day.Level == null)
            return;

        OnClickDay(day);
    }

    /// <summary>
    /// Drops the selection on both the cell and the paint so the next entry starts without a
    /// highlighted piece.
    /// </summary>
    public void OnLeaveScene ()
    {
        if(currentSelected != null && currentSelected.IsSelected)
        {
            currentSelected.Unselect();
            if(currentPaint != null)
            {
                currentPaint.UnselectPiece(currentSelected.Index);
                currentPaint = null;
            }
            currentSelected = null;
        }

        if(coinUi != null)
        {
            Destroy(coinUi.gameObject);
        }
    }
    #endregion

    #region Escape
    private void OnEscape()
    {
		Back();
	}
	#endregion

	#region IScrollPage
	/// <summary>
	/// Out-of-range page indexes are ignored. For a valid page the old selection is cleared, the
	/// new page's paint is refreshed and becomes currentPaint, the calendar is redrawn for that
	/// month, and the start button is blocked with its effect off because no day is selected yet.
	/// </summary>
	public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        if(pageIndex >= 0 && pageIndex < pager.PageCount)
        {
            if(currentSelected != null && currentSelected.IsSelected)
            {
                currentSelected.Unselect();
                if(currentPaint != null)
                {
                    currentPaint.UnselectPiece(currentSelected.Index);
                    currentPaint = null;
                }
                currentSelected = null;
            }
            
            currentPaint = pager.customPages[pageIndex].GetComponent<DailyPaint>();
            currentPaint.SetData(pageIndex);

            UpdateCalendar(pageIndex);

            SetPageButton(pageIndex);

            startBtnBlocker.SetActive(true);
            SwitchStartBtnEffect(false);
        }
    }

	public void OnUpdatePage (tk2dUIScrollPage scrollPage, GameObject page, int pageIndex) {
	}
	#endregion

	#region IScrollLevel
	public void OnUpdateLevel (tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
    {
		enable = true;
	}
	#endregion

	#region Setup
   /// <summary>
   /// Pages are created only the first time, one per daily pack; later calls reuse them and only
   /// refresh their data. Order matters afterwards: currentPaint must be set and UpdateCalendar
   /// must fill the cells before SelectDay, because OnClickDay asserts the paint and a day's Level
   /// is set by DayItem.SetData.
   /// </summary>
   private void SetupPager(int currentPage, int dayIndex)
    {
        if(pager.customPages.Length == 0)
        {
            int pageCount = DataContainer<Data.Root>.Data.dailyPacks.Length;
            pager.PageCount = pageCount;
            GameObject[] pages = new GameObject[pageCount];

			for(int i = 0; i < pages.Length; i++)
			{
				GameObject obj = BMPool.GetItem("DailyPaint", paints.transform);
                
                DailyPaint paint = obj.GetComponent<DailyPaint>();
                paint.SetData(i);

				// Page i sits at x = i * PageGap, so with a gap of 10 page 3 is placed at x = 30.
				obj.transform.localPosition = new Vector3(i * pager.PageGap, 0, -0.1f);

				pages[i] = obj;
			}

			pager.customPages = pages;
        }
        else
        {
            for(int i = 0; i < pager.customPages.Length; i++)
            {
                DailyPaint paint = pager.customPages[i].GetComponent<DailyPaint>();
                paint.SetData(i);
            }
        }

        currentPaint = pager.customPages[currentPage].GetComponent<DailyPaint>();
		pager.ChangePage(currentPage, false, 0.5f);
        
        UpdateCalendar(currentPage);
        
        SelectDay(dayIndex);

        SetPageButton(currentPage);
    }

    /// <summary>
    /// Redraws the cells for the month of the given page and forgets the selected cell; it does not
    /// unselect the paint piece, so callers that need that clear it first.
    /// </summary>
    private void UpdateCalendar(int pageIndex)
    {
        Debugger.Assert(dayItems.Count == 31, "DailySceneHandler.UpdateCalendar - dayItems not prepared.");

        DateTime targetDate = CommonFunc.GetDailyMonth(pageIndex);

        int year = targetDate.Year;
        int month = targetDate.Month;

        int days = calendar.GetDaysInMonth(targetDate.Year, targetDate.Month);
        // DayOfWeek counts from Sunday as 0; the value is used as the column of the first cell.
        int start = (int)(calendar.GetDayOfWeek(targetDate));

		monthName.text = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);

		yearTxt.text = string.Format("{0}", year);

        if(currentSelected != null)
        {
            currentSelected.Unselect();
            currentSelected = null;
        }

        float dayY = DAY_ITEM_START_Y;
        for(int i = 0; i < dayItems.Count; i++)
        {
            DayItem dayItem = dayItems[i];
			if (i < days)
            {
				dayItems[i].gameObject.SetActive(true);

                // Cells flow left to right, seven per row, shifted by start. With start 3, the
                // 10th is i = 9: 9 + 3 = 12 gives column 12 % 7 = 5 and row 12 / 7 = 1, so x =
                // -4.2 + 5 * 1.4 = 2.8 and y = 2.9 - 1 * 0.85 = 2.05.
                float dayX = DAY_ITEM_START_X + ((i + start) % 7) * DAY_ITEM_GAP_X;
                dayY = DAY_ITEM_START_Y - ((i + start) / 7) * DAY_ITEM_GAP_Y;

                dayItem.transform.localPosition = new Vector3(dayX, dayY, -0.1f);
                

                // Each cell works out its own pack, level and state from this date.
                dayItem.SetData(new DateTime(year, month, i + 1));
            }
			else
			{
                dayItems[i].gameObject.SetActive(false);
                // Hidden cells are parked at the origin.
                dayItem.transform.localPosition = new Vector3(0, 0, -0.1f);
			}
        }
    }
    #endregion

    private void OnClickBack()
    {
        BMSoundHelper.Play("button_common", false, 1.0f);
        Back();
    }

    /// <summary>
    /// PLAY does not go back but opens PackageScene directly; LEVEL goes back carrying the
    /// remembered pack and level.
    /// </summary>
    private void Back()
    {
        Debugger.Assert(prevScene != null, "DailySceneHandler.Back - prevScene is null");

        if(prevScene == PrevScene.LEVEL)
        {
            Scene.Back( new object[] {levelScenePack, levelSceneLastLevel});
        }
        else if(prevScene == PrevScene.PLAY)
        {
            Scene.ChangeTo("PackageScene", null);
        }
        else
        {
            Scene.Back(null);
        }
    }

    /// <summary>
    /// Hides the right arrow on the last page and the left one on the first; with a single page
    /// both are hidden.
    /// </summary>
    private void SetPageButton(int pageIndex)
    {
        rightBtn.SetActive(pageIndex != pager.PageCount - 1);
        leftBtn.SetActive(pageIndex != 0);
    }

    private void OnClickPackTest()
    {
    }


    private void OnClickRight(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_common", false, 1.0f);

        pager.GoToNextPage();
    }

    private void OnClickLeft(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_common", false, 1.0f);
        
        pager.GoToPrevPage();
    }

    private void OnClickHelp()
    {
        BMSoundHelper.Play("button_common", false, 1.0f);

        Scene.ShowPopup("DailyHelpPopup", null, null);
    }

    /// <summary>
    /// Toggles the clicked day. The button label is set first, which needs the day's Level.
    /// Clicking the selected day deselects it and blocks the start button; clicking another day
    /// unblocks the button, deselects the previous day and its piece, then selects the new day and
    /// the piece with the same index on currentPaint.
    /// </summary>
    private void OnClickDay(DayItem day)
    {
        Debugger.Assert(currentPaint != null, "DailySceneHandler.OnClickDay - currentPaint is null");
        Debugger.Assert(day != null, "DailySceneHandler.OnClickDay - day is null");

        BMSoundHelper.Play("button_common", false, 1.0f);

        SetStartBtnWithDay(day);

        if(day.IsSelected)
        {
            startBtnBlocker.SetActive(true);
            SwitchStartBtnEffect(false);

            currentSelected = null;
            day.Unselect();
            currentPaint.UnselectPiece(day.Index);
        }
        else
        {
            startBtnBlocker.SetActive(false);
            SwitchStartBtnEffect(true);

            if(currentSelected != null && currentSelected != day)
            {
                currentSelected.Unselect();
                currentPaint.UnselectPiece(currentSelected.Index);
            }

            currentSelected = day;
            currentSelected.Select();
            currentPaint.SelectPiece(currentSelected.Index);
        }
    }

    /// <summary>
    /// The effect pauses while the start button is held and restarts on release.
    /// </summary>
    private void OnDownStartButton(tk2dUIItem item)
    {
        SwitchStartBtnEffect(false);
    }

    private void OnUpStartButton(tk2dUIItem item)
    {
        SwitchStartBtnEffect(true);
    }

    /// <summary>
    /// Does nothing without a selection. Only an uncleared day other than today goes through a
    /// rewarded video, and Director.isDailyAd records that case even when no video can be shown and
    /// the puzzle opens directly. After a video, SkipInterstitial(30) runs whatever the outcome,
    /// but PlayScene opens only on success, with the pack index, the day index and true.
    /// </summary>
    private void OnClickPlay()
    {
        if(currentSelected == null)
        {
            return;
        }

        BMSoundHelper.Play("button_common", false, 1.0f);
        
        bool isReplay = currentSelected.Level.record.clearCount > 0;
        bool isTodayPuzzle = currentSelected.State == DayItem.DayState.TODAY;
        Director.isDailyAd = !isReplay && !isTodayPuzzle;

		if(!isTodayPuzzle && !isReplay && AdManager.IsPossibleToShowVideo())
		{
			AdManager.ShowVideo("videoReward", (bool success)=>
			{
				AdManager.SkipInterstitial(30);

                if(success)
                {
                    Scene.ChangeTo("PlayScene", new object[] { currentSelected.PackIndex, currentSelected.Index, true });
                }

			}, 0);
		}
		else
		{
            Scene.ChangeTo("PlayScene", new object[] { currentSelected.PackIndex, currentSelected.Index, true });
		}
    }

	private void SetStartBtnDefault()
	{
        startIcon.SetActive(false);
        startText.transform.localPosition = new Vector3(0.11f, -0.06f, -0.5f);
        startText.text = "Play!";
    }

    /// <summary>
    /// Mirrors the video rule in OnClickPlay: the icon shows only for an uncleared day other than
    /// today, and the text moves right to 0.27 to make room for it, otherwise it sits at -0.11.
    /// Cleared days read "Replay!".
    /// </summary>
    private void SetStartBtnWithDay(DayItem day)
    {
        Debugger.Assert(day != null, "DailySceneHandler.SetStartBtnWithDay - day item is null");
        Debugger.Assert(day.Level != null, "DailySceneHandler.SetStartBtnWithDay - day item's level is null");

        bool isTodayPuzzle = day.State == DayItem.DayState.TODAY;
        bool isReplayCase = day.Level.record.clearCount > 0;

        startIcon.SetActive(!isTodayPuzzle && !isReplayCase); 
        startText.transform.localPosition = isTodayPuzzle || isReplayCase ? 
            new Vector3(-0.11f, -0.06f, -0.5f) : new Vector3(0.27f, -0.06f, -0.5f);

        startText.text = isReplayCase ? "Replay!" : "Play!";
    }

    /// <summary>
    /// Clear before Stop removes particles already emitted, so the effect vanishes at once instead
    /// of fading out.
    /// </summary>
    private void SwitchStartBtnEffect(bool isActive)
    {
        if(isActive)
        {
            startBtnEffect.Play();
        }
        else
        {
            startBtnEffect.Clear();
            startBtnEffect.Stop();
        }
    }

	/// <summary>
	/// Works only when Profile.IsEnableCheat is set.
	/// </summary>
	private void OnClickCheat()
	{
		if (Profile.IsEnableCheat)
            ClearCurrentPackage();
    }

    /// <summary>
    /// Adds one clear to every level of the pack on the shown page and saves each; the calendar
    /// badges change only when the cells are next set up.
    /// </summary>
    private void ClearCurrentPackage()
    {
        for (int i = 0; i < DataContainer<Data.Root>.Data.dailyPacks[pager.PageIndex].levels.Length; i++)
        {
            DataContainer<Data.Root>.Data.dailyPacks[pager.PageIndex].levels[i].record.clearCount++;
            DataContainer<Data.Root>.Data.dailyPacks[pager.PageIndex].levels[i].SaveContext();
        }
    }
}
