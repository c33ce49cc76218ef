/*
 * A quest reached by using shuffle 10 times in one game, worth 10 coins. It is marked achieved
 * when Mahjong raises its ten-shuffle event, and it reads its achieved state from the saved
 * record's isUsedShuffleTenTimes flag.
 */
using System;
using PriveLio;
using PriveLio.Quest;

public class Use10ShufflesInOneGame : MahjongQuest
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
			return 5;
		}
	}

	public override string Title
	{
		get
		{
			return "My eye is a bit out today.";
		}
	}
	public override string Description
	{
		get
		{
			// The description stays hidden as "???" until the quest is achieved.
			if (IsAchieved == false)
				return "???";
			return "Use 'Shuffle' 10 times in a game.";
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
			return "Use10ShufflesInOneGame";
		}
	}
	protected override bool IsAchieved
	{
		get
		{
			return DataContainer<Data.Root>.Data.gameData.record.isUsedShuffleTenTimes;
		}
	}
	public override void BeginTracking()
	{
		// Each call adds one more handler, so pair it with EndTracking.
		Mahjong.onUseShuffleTenTimes += OnClearedTarget;
	}

	public override void EndTracking()
	{
		Mahjong.onUseShuffleTenTimes -= OnClearedTarget;
	}
	public override string GetProgress()
	{
		int current = IsAchieved ? 1 : 0;
		int max = 1;
		return string.Format("{0}/{1}", current, max);
	}
	private void OnAchieved()
	{
		State = STATE.ACHIEVED;
	}
	private void OnClearedTarget()
	{
		// Once the saved flag is set, the event no longer changes State.
		if (IsAchieved)
			return;

		State = STATE.ACHIEVED;
	}
}
