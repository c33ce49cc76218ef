/*
 * Defines a single-step quest that completes when PausePopupHandler raises its static How to Play
 * click event. BeginTracking and EndTracking add and remove OnClearedTarget on that event, so they
 * must be called in pairs. The result lives in a saved record flag, which IsAchieved, GetProgress
 * and the handler all read, and only the handler writes it.
 */
using UnityEngine;


public class PressHowToPlayButton : MahjongQuest
{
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
            return 1;
        }
    }

    public override string Title
    {
        get
        {
            return "Every nook and cranny";
        }
    }

    public override string Description
    {
        get
        {
            return "Read 'How to Play' in pause menu.";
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
            // This ID string differs from the class name, so anything that matches this quest by
            // ID must use this value.
            return "PressHowToPlay";
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            return Data.gameData.record.isHowToPlayClicked;
        }
    }

    public override void BeginTracking()
    {
        PausePopupHandler.onClickHowToPlayAchieve += OnClearedTarget;
    }

    public override void EndTracking()
    {
        PausePopupHandler.onClickHowToPlayAchieve -= OnClearedTarget;
    }

    public override string GetProgress()
    {
        // Reads 0/1 until the saved flag is set, then 1/1.
        int counter = (IsAchieved == true ? 1 : 0);
        int target = 1;

        return string.Format("{0}/{1}", counter, target);
    }

    void OnAchieved()
    {
        State = PriveLio.Quest.STATE.ACHIEVED;
    }

    void OnClearedTarget()
    {
        // The flag check limits the state change, the flag write and the save to the first click;
        // later clicks fall through and do nothing.
        if (Data.gameData.record.isHowToPlayClicked == false)
        {
            State = PriveLio.Quest.STATE.ACHIEVED;
            Data.gameData.record.isHowToPlayClicked = true;
            Data.gameData.SaveContext();
        }
    }
}
