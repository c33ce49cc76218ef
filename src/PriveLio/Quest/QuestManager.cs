using System;
using System.Collections.Generic;

namespace PriveLio.Quest
{
	/// <summary>
	/// Creates every quest class of the game, keeps them tracking until they are achieved and pays
	/// their rewards into the Wallet.
	/// </summary>
	public static class QuestManager
	{
		#region Variables

		static List<Quest> quests = new List<Quest>();
		#endregion


		#region Properties

		public static List<Quest> Quests
		{
			get
			{
				return quests;
			}
		}
		#endregion


		#region Process

		/// <summary>
		/// Creates the quests again from every concrete Quest class; quests already tracking are
		/// stopped first so no handler stays subscribed twice.
		/// </summary>
		public static void Start()
		{
			foreach (var quest in quests)
			{
				if (quest.State != STATE.ACHIEVED)
					quest.EndTracking();
			}

			quests = new List<Quest>();
			foreach (var type in typeof(Quest).Assembly.GetTypes())
			{
				if (type.IsAbstract || !type.IsSubclassOf(typeof(Quest)))
					continue;

				quests.Add((Quest)Activator.CreateInstance(type));
			}

			foreach (var quest in quests)
			{
				quest.Restore();
			}
		}

		internal static void OnQuestAchieved(Quest quest)
		{
			quest.EndTracking();

			Wallet.Gain(quest.RewardItemName, quest.RewardCount);
			Wallet.Save();
		}
		#endregion
	}
}
