/*
 * A quest reached by rating the game, worth 10 coins. It listens to rated events from the main
 * scene and the clear popup, and reads its achieved state from the saved record's isRated flag.
 */
using System;
using PriveLio;
using PriveLio.Quest;

public class RateGame : MahjongQuest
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
			return 7;
		}
	}

	public override string Title
	{
		get
		{
			return "Did I tell you how much\nI love you?";
		}
	}
	public override string Description
	{
		get
		{
			// The description stays hidden as "???" until the quest is achieved.
			if (IsAchieved == false)
				return "???";
			return "Rate the game.";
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
			return "RateGame";
		}
	}
	protected override bool IsAchieved
	{
		get
		{
			return DataContainer<Data.Root>.Data.gameData.record.isRated;
		}
	}
	public override void BeginTracking()
	{
		// Each call adds one more handler, so every BeginTracking needs a matching EndTracking.
		MainSceneHandler.onRated += OnClearedTarget;
		ClearPopupHandler.onRated += OnClearedTarget;
	}

	public override void EndTracking()
	{
		MainSceneHandler.onRated -= OnClearedTarget;
		ClearPopupHandler.onRated -= OnClearedTarget;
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
		// Once the saved flag is set, later rated events leave State alone.
		if (IsAchieved)
			return;

		State = STATE.ACHIEVED;
	}
}
