/*
 * A quest reached by using the hint 10 times in one game, worth 10 coins. It is marked achieved
 * when Mahjong raises its ten-hint event, and it reads its achieved state from the saved record's
 * isUsedHintTenTimes flag.
 */
using System;
using PriveLio;
using PriveLio.Quest;

public class Use10HintsInOneGame : MahjongQuest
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
			return 3;
		}
	}

	public override string Title
	{
		get
		{
			return "I don't need Stars.";
		}
	}
	public override string Description
	{
		get
		{
			return "Use 'Hint' 10 times in a game.";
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
			return "Use10HintsInOneGame";
		}
	}
	protected override bool IsAchieved
	{
		get
		{
			return DataContainer<Data.Root>.Data.gameData.record.isUsedHintTenTimes;
		}
	}
	public override void BeginTracking()
	{
		// Each call adds one more handler, so pair it with EndTracking.
		Mahjong.onUseHintTenTimes += OnClearedTarget;
	}

	public override void EndTracking()
	{
		Mahjong.onUseHintTenTimes -= OnClearedTarget;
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
