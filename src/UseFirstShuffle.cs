/*
 * A quest reached by the first use of shuffle, worth 10 coins. It is marked achieved on Mahjong's
 * first-shuffle event and counts as achieved once the saved shuffle count is at least one.
 */
using System;
using PriveLio;
using PriveLio.Quest;

public class UseFirstShuffle : MahjongQuest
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
			return 4;
		}
	}

	public override string Title
	{
		get
		{
			return "In the Name of Heaven!";
		}
	}
	public override string Description
	{
		get
		{
			return "Use 'Shuffle' as a first time.";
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
			return "UseFirstShuffle";
		}
	}
	protected override bool IsAchieved
	{
		get
		{
			// Any saved shuffle use, including ones from before tracking began, counts as
			// achieved.
			return DataContainer<Data.Root>.Data.gameData.record.usedShuffleCount >= 1;
		}
	}
	public override void BeginTracking()
	{
		// Each call adds one more handler, so pair it with EndTracking.
		Mahjong.onUseFirstShuffle += OnClearedTarget;
	}

	public override void EndTracking()
	{
		Mahjong.onUseFirstShuffle -= OnClearedTarget;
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
		// Once a shuffle use is saved, the event no longer changes State.
		if (IsAchieved)
			return;

		State = STATE.ACHIEVED;
	}
}
