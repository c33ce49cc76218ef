/*
 * Quest list scene with two tabs, in progress and achieved. Each tab switch rebuilds pooled
 * QuestItem rows from QuestManager, and opening the achieved tab records each shown quest's key in
 * the saved achievedQuestIndices so its new badge clears next time. The notice badge on the
 * achieved tab lights while more quests are achieved than recorded. When entered from a level with
 * a pack and level pair, both back paths return there with that pair.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PriveLio.Diagnostics;
using PriveLio.Quest;
using Data;

public class QuestSceneHandler : MonoBehaviour, IGameScene, IHandlerBase {
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	[SerializeField] Transform questRoot;
	[SerializeField] tk2dUIScrollableArea scrollArea;
	[SerializeField] tk2dUIToggleButton inProgressTap;
	[SerializeField] tk2dUIToggleButton completeTap;
	[SerializeField] GameObject questNoticeBadge;
	[SerializeField] GameObject topShadow;
	[SerializeField] GameObject bottomShadow;
	public Transform uiTr;
	CoinUIControl coinUi;

	List<QuestItem> itemList = new List<QuestItem>();

	const float START_Y = 4.5f;
	const float ITEM_GAP_Y = 4;
	const float ITEM_EXT_GAP_Y = 4.18f;

	/// <summary>
	/// Stay -1 until a level scene passes its pack and level; read only when isFromLevelScene is
	/// set.
	/// </summary>
	int lastPack = -1;
	int lastLevel = -1;

	public void DoDataExchange() {
	}

	#region IGameScene implementation
	public void OnEnterScene (object param)
	{
		if(!BMSoundHelper.IsPlaying("bgm_main")){
			BMSoundHelper.PlayBGM("bgm_main", 0);
		}

		if(param != null && param is object[]) {
			object[] data = (object[])param;
			Debugger.Assert(data.Length == 2, "param length is not 2");
			Debugger.Assert(data[0] is int, "param[0] is not int");
			Debugger.Assert(data[1] is int, "param[1] is not int");
			
			isFromLevelScene = true;
			lastPack = (int)data[0];
			lastLevel = (int)data[1];
		}
		else {
			isFromLevelScene = false;
		}

		Init();

		// The coin UI is created once per visit and destroyed in OnLeaveScene.
		if(Director.IS_DEPLOY_COIN_UI && coinUi == null){
			coinUi = Director.instance.CreateCoinUI(cam, uiTr, -5f).GetComponent<CoinUIControl>();
			coinUi.InvalidateCoinCount();
		}
	}

	void Init() {
		//Setup quest list
		isOnCompleteTap = false;
		inProgressTap.IsOn = true;
		completeTap.IsOn = false;
		SetupQuestList(false);
	}

	public void OnLeaveScene ()
	{
		if(coinUi != null) {
			Destroy(coinUi.gameObject);
		}
	}
	#endregion

	void OnEscape() {
		if(isFromLevelScene) {
			Scene.Back(lastPack, lastLevel);
		}
		else {
			Scene.Back(null);
		}
	}

	void SetupQuestList(bool isCompleteTap) {
		if(itemList.Count > 0)
			itemList.Clear();

		topShadow.SetActive(false);
		bottomShadow.SetActive(false);
		// Rows from the previous build go back to the pool before new ones are taken.
		var items = questRoot.GetComponentsInChildren<QuestItem>();
		foreach(var item in items) {
			BMPool.Abandon(item.gameObject);
		}
		var quests = QuestManager.Quests;
		// The sort key is GroupIndex * 100 + Index, e.g. group 2 quest 5 sorts as 205, ahead of
		// group 3 quest 0 at 300.
		quests = quests.OrderBy(q=>(q.GroupIndex*100 + q.Index)).ToList();
		var y = START_Y;
		var length = 0f;
		for(int i=0 ; i<quests.Count; ++i) {
			var questState = quests[i].State;

			if(isCompleteTap) {
				if(questState != STATE.ACHIEVED)
				continue;
			}
			else {
				if(questState == STATE.ACHIEVED)
				continue;
			}

			var mahjongQuest = (MahjongQuest)quests[i];
			var questItem = BMPool.GetItem ("QuestItem", questRoot).GetComponent<QuestItem>();
			questItem.Init(mahjongQuest);
			questItem.SwitchNewBadge(isCompleteTap && isNewAchieved(mahjongQuest));
			questItem.transform.localPosition = new Vector3(0,y,-1);
			// Rows with a progress bar take 4.18 units and others 4; e.g. two rows, the first with
			// progress, sit at y 4.5 and 0.32 and give a length of 8.18.
			y -= mahjongQuest.IsNeedProgress ? ITEM_EXT_GAP_Y : ITEM_GAP_Y;
			length += mahjongQuest.IsNeedProgress ? ITEM_EXT_GAP_Y : ITEM_GAP_Y;

			itemList.Add(questItem);
		}
		CalculateScrollAreaLength(length);

		// Both the rows' new badges and the tab badge are decided from the record before
		// UpdateAchievedQuestIndices adds this visit's keys.
		SetCompleteTapState();
		
		if(isCompleteTap) {
			UpdateAchievedQuestIndices(itemList);
		}
	}

	bool isNewAchieved(MahjongQuest quest) {
		int index = quest.GroupIndex * 100 + quest.Index;
		return !DataContainer<Root>.Data.gameData.record.achievedQuestIndices.Contains(index);
	}

	void SetCompleteTapState() {
		var allQuest = QuestManager.Quests;
		var allAchievedQuestCount = allQuest.FindAll(delegate (Quest q) {
			return q.State == STATE.ACHIEVED;
		}).Count;
		var userAchievedQuestCount = DataContainer<Root>.Data.gameData.record.achievedQuestIndices.Count;
		Debugger.Assert(allAchievedQuestCount >= userAchievedQuestCount, "QuestSceneHandler.SetCompleteTapState - achieved quest count is wrong");
		// E.g. 12 quests achieved against 10 recorded keys lights the badge until the achieved tab
		// is opened.
		var hasAchievement = allAchievedQuestCount > userAchievedQuestCount;
		questNoticeBadge.SetActive(hasAchievement);
	}

	void UpdateAchievedQuestIndices(List<QuestItem> items) {
		var indices = DataContainer<Root>.Data.gameData.record.achievedQuestIndices;
		foreach(var item in items) {
			if(!indices.Contains(item.QuestIndex)) {
				DataContainer<Root>.Data.gameData.record.achievedQuestIndices.Add(item.QuestIndex);
			}
		}
		DataContainer<Root>.Data.gameData.SaveContext();
	}

	void CalculateScrollAreaLength(float totalLength) {
		float verticalMargin = 2;
		// Two units of margin are added to the row total, e.g. 8.18 gives a content length of
		// 10.18 against a fixed visible length of 14.
		scrollArea.ContentLength = totalLength + verticalMargin;
		scrollArea.VisibleAreaLength = 14f;
	}

	#region event handler
	void OnClickBack() {
		BMSoundHelper.Play("button_common");
		if(isFromLevelScene) {
			Scene.Back(lastPack, lastLevel);
		}
		else {
			Scene.Back(null);
		}
	}

	void OnToggleTap(tk2dUIToggleButton tap) {
		if(tap == inProgressTap) {
			inProgressTap.IsOn = true;
			completeTap.IsOn = false;
			// Rebuilds only on a real switch, so tapping the tab already shown just keeps the two
			// toggles exclusive.
			if(isOnCompleteTap) {
				SetupQuestList(false);
				isOnCompleteTap = false;
			}
		}
		else if(tap == completeTap) {
			completeTap.IsOn = true;
			inProgressTap.IsOn = false;
			if(!isOnCompleteTap) {
				SetupQuestList(true);
				questNoticeBadge.SetActive(false);
				isOnCompleteTap = true;
			}
		}
		else {
			Debugger.Assert(true);
		}
	}

	bool isOnCompleteTap = false;
	#endregion

	bool isFromLevelScene;


	void OnScroll() {
		// The top shadow shows once the list is scrolled away from 0, the bottom one until the
		// scroll value reaches 1.
		topShadow.SetActive(scrollArea.Value != 0f);
		bottomShadow.SetActive(scrollArea.Value != 1f);
	}

	void RefreshCoinUI() {
		coinUi.InvalidateCoinCount();
	}
}
