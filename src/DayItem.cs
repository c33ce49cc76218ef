/*
 * Shows one cell of the daily calendar. SetData turns a date into a pack index, a level index (day
 * of month minus one) and a past, today or future state, then draws the cell either disabled, with
 * no level, or with its clear state: the day number while uncleared, a gold or silver badge once
 * cleared. Select and Unselect change only colours and the background, and a click is forwarded to
 * onClickDay.
 */
using UnityEngine;
using System;
using PriveLio.Diagnostics;

public class DayItem : BMRecycler
{
    public enum DayState 
    {
        PAST,
        TODAY,
        FUTURE,
    }

    [SerializeField] private tk2dBaseSprite bg;
    
    [SerializeField] private tk2dTextMesh dayText;

    [SerializeField] private tk2dBaseSprite clearMark;

    private DayState state;

    private bool isSelected;

    private DateTime day = new DateTime(1990, 1, 1);

    private int packIndex;

    private int index;

    /// <summary>
    /// Pack and level set by SetData; level stays null for disabled days, which the scene checks
    /// before selecting.
    /// </summary>
    private Data.DailyPack pack;

    private Data.Level level;

    /// <summary>
    /// The disabled text colour is the normal one with a lower alpha.
    /// </summary>
    private Color TODAY_COLOR = new Color32(255, 248, 118, 255);     // ff f8 76
    private Color TEXT_NORMAL_COLOR = new Color32(146, 231, 184, 255);        // 92 e7 B8
    private Color TEXT_SELECT_COLOR = new Color32(230, 254, 241, 255); // E6 FE F1
    private Color TEXT_DISABLED_COLOR = new Color32(146, 231, 184, 102);      // 92 e7 B8
    private Color BG_PAST_COLOR = new Color32(0, 0, 0, 92);                   // 00 00 00
    private Color BG_SELECT_COLOR = new Color32(69, 155, 128, 255);    // 45 9B 80

    public System.Action<DayItem> onClickDay;

    public DayState State
    {
        get {
            return state;
        }
    }

    public bool IsSelected
    {
        get {
            return isSelected;
        }
    }

    private DateTime Day
    {
        get {
            return day;
        }
    }

    public int PackIndex
    {
        get {
            return packIndex;
        }
    }

    public int Index
    {
        get {
            return index;
        }
    }

    public Data.Level Level
    {
        get {
            return level;
        }
    }

    /// <summary>
    /// For the 15th, index is 14, the fifteenth level of the pack and the piece the scene selects.
    /// The state is computed before the branch because future days are disabled even when the pack
    /// has a level for them.
    /// </summary>
    public void SetData(DateTime _day)
    {
        Debugger.Assert(_day.Month >= 0, "DayItem.Init - month < 0");
        Debugger.Assert(_day.Month <= 12, "DayItem.Init - month > 12");
        Debugger.Assert(_day.Day >= 0, "DayItem.Init - day < 0");
        Debugger.Assert(_day.Day <= 31, "DayItem.Init - day > 31");
        
        this.day = _day;

        this.packIndex = CommonFunc.GetDailyIndexByDate(_day);
        this.index = day.Day - 1;
        this.state = GetDayState(day);

        this.pack = DataContainer<Data.Root>.Data.dailyPacks[packIndex];
        Debugger.Assert(this.pack != null, "DayItem.SetClearState - pack is null");

        // Future days are disabled, and so are days beyond the pack's level count, such as a 31st
        // when the pack holds 30 levels, so they hold no level.
        if(this.index >= pack.levels.Length || state == DayState.FUTURE)
        {
            this.level = null;
            SetDisable(_day.Day);
        }
        else
        {
            this.level = pack.levels[index];
            SetClearState(level, state);
        }

    }

    /// <summary>
    /// Turning the collider off keeps the cell from receiving clicks.
    /// </summary>
    private void SetDisable(int day)
    {
        SetBG();
        GetComponent<BoxCollider>().enabled = false;
        
        clearMark.gameObject.SetActive(false);

        dayText.gameObject.SetActive(true);
        this.dayText.color = TEXT_DISABLED_COLOR;
        this.dayText.text = Day.Day.ToString();
    }

    private void SetClearState(Data.Level level, DayState state)
    {
        Debugger.Assert(level != null, "DayItem.SetClearState - level is null");

        // Cells are reused across months, so a collider turned off by SetDisable for an earlier
        // date is turned back on here.
        GetComponent<BoxCollider>().enabled = true;

        int clearCount = level.record.clearCount;

        SetBG();

        if(clearCount == 0)
        {
            clearMark.gameObject.SetActive(false);

            dayText.gameObject.SetActive(true);
            this.dayText.color = (state == DayState.TODAY) ? TODAY_COLOR : TEXT_NORMAL_COLOR;
            this.dayText.text = Day.Day.ToString();
        }
        else
        {
            clearMark.gameObject.SetActive(true);
            dayText.gameObject.SetActive(false);
            
            // Gold when pack.IsClearOnDay holds for this index, silver otherwise.
            if(pack.IsClearOnDay(index))
            {
                clearMark.SetSprite("badge_gold");
            }
            else
            {
                clearMark.SetSprite("badge_silver");
            }
        }
    }

    public void Select()
    {
        this.isSelected = true;

        this.dayText.color = TEXT_SELECT_COLOR;

        bg.gameObject.SetActive(true);
        bg.color = BG_SELECT_COLOR;
    }

    /// <summary>
    /// Restores the state background and the normal or today text colour.
    /// </summary>
    public void Unselect()
    {
        this.isSelected = false;

        SetBG();

        this.dayText.color = (state == DayState.TODAY) ? TODAY_COLOR : TEXT_NORMAL_COLOR;
    }

    private void SetBG()
    {
        // Past and today share the dark background; future days show none.
        switch(this.state)
        {
            case DayState.TODAY :
                bg.gameObject.SetActive(true);
                bg.color = BG_PAST_COLOR;
                break;
            case DayState.PAST :
                bg.gameObject.SetActive(true);
                bg.color = BG_PAST_COLOR;
                break;
            case DayState.FUTURE :
                bg.gameObject.SetActive(false);
                break;
        }
    }

    private void OnClickDay(tk2dUIItem item)
    {
        Debugger.Assert(Day.Month >= 0, "DayItem.OnClickDay - month < 0");
        Debugger.Assert(Day.Month <= 12, "DayItem.OnClickDay - month > 12");

        if(index > pack.levels.Length)
        {
            return;
        }

        if(onClickDay != null)
        {
            onClickDay(this);
        }
    }

    /// <summary>
    /// DateTime.Compare compares ticks, so TODAY needs target to equal CommonFunc.Today exactly,
    /// time of day included.
    /// </summary>
    private DayState GetDayState(DateTime target)
    {
        int compare = DateTime.Compare(target, CommonFunc.Today);

        if(compare < 0)
        {
            return DayState.PAST;
        }
        else if(compare > 0)
        {
            return DayState.FUTURE;
        }

        return DayState.TODAY;
    }
}
