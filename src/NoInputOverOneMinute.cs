/*
 * Defines a hidden quest that completes when UIController raises its static no-input-for-a-minute
 * event while tracking is active. BeginTracking and EndTracking attach and detach OnClearedTarget
 * on that event, so they must be called in pairs. The saved record flag read by IsAchieved
 * controls both the masked Description and the 0/1 or 1/1 progress text.
 */
using UnityEngine;

using Data;

public class NoInputOverOneMinute : MahjongQuest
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
            return 6;
        }
    }

    public override string Title
    {
        get
        {
            return "Hello, is anybody there?";
        }
    }

    public override string Description
    {
        get
        {
            // Masks the goal as ??? until the record flag is set, so players learn the condition
            // only after meeting it.
            if (IsAchieved == false)
            {
                return "???";
            }
            return "No input over a minute in a game.";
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
            return "NoInputOverOneMinute";
        }
    }

    protected override bool IsAchieved
    {
        get
        {
            return Data.gameData.record.isNoInputAchieved;
        }
    }

    public override void BeginTracking()
    {
        UIController.onNoInputOverOneMinute += OnClearedTarget;
    }

    public override void EndTracking()
    {
        UIController.onNoInputOverOneMinute -= OnClearedTarget;
    }

    public override string GetProgress()
    {
        // A single-step quest: the text reads 0/1 before completion and 1/1 after it.
        int counter = (IsAchieved ? 1 : 0);
        int target = 1;

        return string.Format("{0}/{1}", counter, target);
    }

    void OnAchieved()
    {
        State = PriveLio.Quest.STATE.ACHIEVED;
    }

    void OnClearedTarget()
    {
        // Once the record flag reports completion, later idle minutes return here without touching
        // State.
        if (IsAchieved == true)
        {
            return;
        }

        State = PriveLio.Quest.STATE.ACHIEVED;
    }
}
