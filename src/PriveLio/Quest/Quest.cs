namespace PriveLio.Quest
{
	/// <summary>
	/// Progress of a quest. A quest stays ACHIEVED once it gets there.
	/// </summary>
	public enum STATE
	{
		PROGRESS,
		ACHIEVED,
	}

	/// <summary>
	/// Base of every quest. A quest reads its saved flag through IsAchieved, listens to the game's
	/// events between BeginTracking and EndTracking, and sets State to ACHIEVED when its condition
	/// is met; QuestManager then stops the tracking and pays the reward.
	/// </summary>
	public abstract class Quest
	{
		#region Variables

		STATE state = STATE.PROGRESS;
		#endregion


		#region Properties

		public abstract int GroupIndex { get; }

		public abstract int Index { get; }

		public abstract string Title { get; }

		public abstract string Description { get; }

		public abstract string RewardItemName { get; }

		public abstract int RewardCount { get; }

		public abstract string ID { get; }

		/// <summary>
		/// True when the saved record says the quest is done.
		/// </summary>
		protected abstract bool IsAchieved { get; }

		/// <summary>
		/// Setting ACHIEVED for the first time reports the quest to QuestManager.
		/// </summary>
		public STATE State
		{
			get
			{
				return state;
			}
			protected set
			{
				if (state == value)
					return;

				state = value;
				if (state == STATE.ACHIEVED)
				{
					QuestManager.OnQuestAchieved(this);
				}
			}
		}
		#endregion


		#region Tracking

		public abstract void BeginTracking();

		public abstract void EndTracking();

		/// <summary>
		/// Takes the state from the saved record without reporting it; tracking begins only for a
		/// quest not yet achieved.
		/// </summary>
		internal void Restore()
		{
			state = IsAchieved ? STATE.ACHIEVED : STATE.PROGRESS;
			if (state != STATE.ACHIEVED)
			{
				BeginTracking();
			}
		}
		#endregion
	}
}
