/*
 * Defines a quest that completes once the player's total star count reaches 3000, with fixed
 * display text and a 10-coin reward. BeginTracking attaches OnClearedTarget to ClearPopupHandler's
 * static star-count change event, and EndTracking detaches it, so the two calls must be paired.
 * Progress and GetProgress read the live total from Data.TotalStarCount. Completion is kept in a
 * saved record flag, which IsAchieved returns.
 */
using UnityEngine;


public class Collect3000Stars : MahjongQuest
{
    const int TARGET_COUNT = 3000;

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
            return 12;
        }
    }

    public override string Title
    {
        get
        {
            return "Bright night than\nduring the day";
        }
    }

    public override string Description
    {
        get
        {
            return "Collect 3000 stars.";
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
            return "Collect3000Stars";
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            return Data.gameData.record.isCollect3000Stars;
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
            // The ratio is not clamped: 1500 stars gives 0.5, while 4500 stars gives 1.5.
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

        // Shows the raw total, so 3200 stars displays as 3200/3000.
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
        if (Data.gameData.record.isCollect3000Stars == false)
        {
            // Uses the total passed in by the event, not Data.TotalStarCount. A total of 2999 does
            // nothing, and 3000 completes the quest.
            if (currentTotalStar >= TARGET_COUNT)
            {
                State = PriveLio.Quest.STATE.ACHIEVED;
                Data.gameData.record.isCollect3000Stars = true;
                Data.gameData.SaveContext();
            }
        }
    }
}
