/*
 * Defines a quest that completes once the player's total star count reaches 500, with fixed
 * display text and a 10-coin reward. BeginTracking attaches OnClearedTarget to ClearPopupHandler's
 * static star-count change event, and EndTracking detaches it, so the two calls must be paired.
 * Progress and GetProgress read the live total from Data.TotalStarCount. Completion is kept in a
 * saved record flag, which IsAchieved returns.
 */
using UnityEngine;


public class Collect500Stars : MahjongQuest
{
    const int TARGET_COUNT = 500;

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
            return 9;
        }
    }

    public override string Title
    {
        get
        {
            return "Make a Wish\non a Shooting Star.";
        }
    }

    public override string Description
    {
        get
        {
            return "Collect 500 stars.";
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
            return "Collect500Stars";
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            return Data.gameData.record.isCollect500Stars;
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
            // The ratio is not clamped: 250 stars gives 0.5, while 750 stars gives 1.5.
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

        // Shows the raw total, so 620 stars displays as 620/500.
        return string.Format("{0}/{1}", counter, TARGET_COUNT);
    }

    void OnAchieved()
    {
        State = PriveLio.Quest.STATE.ACHIEVED;
    }

    void OnClearedTarget(int currentTotalStar)
    {
        // The saved flag makes completion one-shot, so later events skip the state change and the
        // save.
        if (Data.gameData.record.isCollect500Stars == false)
        {
            // Uses the total passed in by the event, not Data.TotalStarCount. A total of 499 does
            // nothing, and 500 completes the quest.
            if (currentTotalStar >= TARGET_COUNT)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
                Data.gameData.record.isCollect500Stars = true;
                Data.gameData.SaveContext();
            }
        }
    }
}
