/*
 * Defines a quest that completes once the player's total star count reaches 100, with fixed
 * display text and a 10-coin reward. BeginTracking attaches OnClearedTarget to ClearPopupHandler's
 * static star-count change event, and EndTracking detaches it, so the two calls must be paired.
 * Progress and GetProgress read the live total from Data.TotalStarCount. Completion is kept in a
 * saved record flag, which IsAchieved returns.
 */
using UnityEngine;


public class Collect100Stars : MahjongQuest
{
    const int TARGET_COUNT = 100;

    public override int GroupIndex
    {
        get
        {
            return 0;
        }
    }

    public override int Index
    {
        get
        {
            return 8;
        }
    }

    public override string Title
    {
        get
        {
            return "Twinkle Twinkle\nLittle Star";
        }
    }

    public override string Description
    {
        get
        {
            return "Collect 100 stars.";
        }
    }

    public override string RewardItemName
    {
        get
        {
            return "coin";
        }
    }

    public override int RewardCount
    {
        get
        {
            return 10;
        }
    }

    public override string ID
    {
        get
        {
            return "Collect100Stars";
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            return Data.gameData.record.isCollect100Stars;
        }
    }

    public override bool IsNeedProgress
    {
        get
        {
            return true;
        }
    }

    public override float Progress
    {
        get
        {
            int currentCount = Data.TotalStarCount;
            // The ratio is not clamped: 40 stars gives 0.4, and 140 stars gives 1.4.
            return (float)currentCount / TARGET_COUNT;
        }
    }

    public override void BeginTracking()
    {
        ClearPopupHandler.onChangeTotalStarCount += OnClearedTarget;
    }

    public override void EndTracking()
    {
        ClearPopupHandler.onChangeTotalStarCount -= OnClearedTarget;
    }

    public override string GetProgress()
    {
        int counter = Data.TotalStarCount;
        // Caps only the displayed count, so 140 stars shows as 100/100 while Progress still
        // reports 1.4.
        int shownCount = (counter >= TARGET_COUNT) ? TARGET_COUNT : counter;
        return string.Format("{0}/{1}", shownCount, TARGET_COUNT);
    }

    void OnAchieved()
    {
        State = PriveLio.Quest.STATE.ACHIEVED;
    }

    void OnClearedTarget(int currentTotalStar)
    {
        // Once the saved flag is set, later events do nothing, so the save runs only once.
        if (Data.gameData.record.isCollect100Stars == false)
        {
            // Compares the event's total with the target: 99 is ignored, and 100 or more completes
            // the quest.
            if (currentTotalStar >= TARGET_COUNT)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
                Data.gameData.record.isCollect100Stars = true;
                Data.gameData.SaveContext();
            }
        }
    }
}
