// The asset table: what Unity would build from scenes and prefabs. Each name the game loads gets a
// builder that makes the root object with its component and sets the few values a scene would hold.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Assets
{
	static readonly Type[] gameTypes = typeof(Director).Assembly.GetTypes();

	static readonly string[] prefabs =
	{
		"MainScene", "PackageScene", "LevelScene", "PlayScene", "QuestScene", "DailyScene", "EditorScene",
		"PlayOverlay", "EditorOverlay",
		"BoardContinuePopup", "ClearPopup", "CoinSystemNoticePopup", "ContinuePopup", "DailyAlarmPopup",
		"DailyClearPopup", "DailyFailPopup", "DailyHelpPopup", "DailyPackageClearPopup", "ExitPopup", "FailPopup",
		"FeedbackPopup", "HavingFunPopup", "HowToPlayPopup", "NewBoardPopup", "PackageClearPopup",
		"PackageLockPopup", "PausePopup", "PushAlarmPopup", "RatePopup", "SettingPopup", "StorePopup", "TipPopup",
		"UpdatePopup",
		"TileUI", "PackageItem", "LevelItem", "DayItem", "DailyPaint", "DailyPiece", "QuestItem",
		"CoinStoreItem", "BundleStoreItem", "CoinUI", "CoinGetAnim", "BlockMatch", "CoinSystem/CoinDrop",
	};

	public static void Register()
	{
		EngineHost.RegisterScene("Empty", () => Build("Empty", typeof(EmptyScene)));
		EngineHost.RegisterScene("Loading", () => Build("Loading", typeof(LoadingHandler)));
		EngineHost.RegisterScene("Play", () => Build("Director", typeof(Director)));
		EngineHost.RegisterScene("Splash", () => Build("Splash", typeof(Splash)));
		EngineHost.RegisterPrefab("LevelEditor/Tile", () => Build("Tile", typeof(LevelEditor.Tile)));
		foreach (string name in prefabs)
		{
			string prefab = name;
			EngineHost.RegisterPrefab(prefab, () => Build(prefab.Substring(prefab.LastIndexOf('/') + 1), Find(prefab)));
		}
	}

	/// <summary>
	/// The component a prefab carries: the game's class of that name, or its handler.
	/// </summary>
	static Type Find(string name)
	{
		string shortName = name.Substring(name.LastIndexOf('/') + 1);
		return gameTypes.FirstOrDefault(t => string.Equals(t.Name, shortName, StringComparison.OrdinalIgnoreCase))
			?? gameTypes.FirstOrDefault(t => string.Equals(t.Name, shortName + "Handler", StringComparison.OrdinalIgnoreCase))
			?? (name == "CoinUI" ? typeof(CoinUIControl) : null);
	}

	static GameObject Build(string name, Type type)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (type != null)
			go.AddComponent(type);
		Setup(go);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// The child of that name (a serialized field's object).
	/// </summary>
	static GameObject Child(GameObject go, string name)
	{
		foreach (Transform child in go.transform)
			if (child.name == name)
				return child.gameObject;
		return null;
	}

	/// <summary>
	/// A placeholder sprite of that name on the child, so the screen tells the part is shown.
	/// </summary>
	static void Sprite(GameObject go, string child, string sprite)
	{
		Child(go, child).AddComponent<tk2dSprite>().SetSprite(sprite);
	}

	/// <summary>
	/// The values a scene or prefab would hold.
	/// </summary>
	static void Setup(GameObject go)
	{
		switch (go.name)
		{
		case "EditorOverlay":
			// The palette's tile prefab; the list and its scroll sit in the part Space shows and hides.
			GameObject palette = Child(go, "ui");
			Child(go, "contents").transform.SetParent(palette.transform, false);
			Child(go, "scroll").transform.SetParent(palette.transform, false);
			UnityEngine.Object.Destroy(Child(go, "tileMold"));
			typeof(EditorOverlayHandler).GetField("tileMold", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(go.GetComponent<EditorOverlayHandler>(), Resources.Load("LevelEditor/Tile"));
			break;
		case "Tile":
		case "TileUI":
		case "DayItem":
			go.AddComponent<BoxCollider>();
			go.AddComponent<tk2dUIItem>();
			break;
		case "BlockMatch":
			go.AddComponent<ParticleSystem>();
			break;
		case "PlayOverlay":
			// The play screen's controller refers to the overlay the scene shows.
			GameObject controller = GameObject.Find("PlayScene/controller");
			if (controller != null)
			{
				GameObject blank = Child(controller, "playOverlay");
				if (blank != null)
				{
					blank.SetActive(false);
					UnityEngine.Object.Destroy(blank);
				}
				typeof(UIController).GetField("playOverlay", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(controller.GetComponent<UIController>(), go.GetComponent<PlayOverlayHandler>());
			}
			break;
		case "QuestItem":
			Sprite(go, "newBadge", "badge_new");
			break;
		case "QuestScene":
			Sprite(go, "questNoticeBadge", "badge_new");
			break;
		case "DailyScene":
			Sprite(go, "startBtnBlocker", "input_blocker");
			Sprite(go, "startIcon", "icon_video");
			Sprite(go, "rightBtn", "btn_right");
			Sprite(go, "leftBtn", "btn_left");
			break;
		case "DailyPaint":
			Sprite(go, "badge", "daily_complete_badge");
			break;
		case "ContinuePopup":
			Sprite(go, "buttonsWithAd", "continue_btn_ad");
			Sprite(go, "buttonsWithNoAd", "continue_btn_free");
			break;
		case "ClearPopup":
			Child(go, "bestBadge").GetComponent<tk2dSprite>().SetSprite("clear_best_badge");
			Sprite(go, "nextBtn", "clear_btn_next");
			Sprite(go, "exitBtn", "clear_btn_exit");
			break;
		case "HowToPlayPopup":
			tk2dUIScrollPage help = Child(go, "pager").GetComponent<tk2dUIScrollPage>();
			GameObject pages = new GameObject("pages");
			pages.transform.SetParent(help.transform, false);
			help.customPages = new GameObject[4];
			for (int i = 0; i < help.customPages.Length; i++)
			{
				help.customPages[i] = new GameObject("page" + i);
				help.customPages[i].transform.SetParent(pages.transform, false);
				help.customPages[i].transform.localPosition = new Vector3(i * help.PageGap, 0f, 0f);
				help.customPages[i].AddComponent<tk2dSprite>().SetSprite("howtoplay_" + (i + 1));
			}
			help.PageCount = help.customPages.Length;
			Sprite(go, "rightBtn", "btn_right");
			Sprite(go, "leftBtn", "btn_left");
			break;
		case "MainScene":
			Child(go, "startBtn").AddComponent<BoxCollider>();
			Sprite(go, "withAdLayout", "main_layout_ad");
			Sprite(go, "withoutAdLayout", "main_layout_noad");
			break;
		case "PackageItem":
			Child(go, "starCount").transform.SetParent(Child(go, "starCountRoot").transform, false);
			Child(go, "unlockConditionText").transform.SetParent(Child(go, "unlockCondition").transform, false);
			Child(go, "completeStateText").transform.SetParent(Child(go, "completeState").transform, false);
			Sprite(go, "locked", "package_lock");
			Sprite(go, "badge", "badge_new");
			break;
		case "PackageLockPopup":
			Child(go, "rightText").AddComponent<tk2dTextMesh>();
			break;
		case "StorePopup":
			// The counter keeps to its camera's corner; the tabs are named for their lists, the first one on.
			Child(go, "coinUI").AddComponent<tk2dCameraAnchor>();
			Child(go, "packageTap").name = "Package";
			Child(go, "bundleTap").name = "Bundle";
			Child(go, "coinTap").name = "Coin";
			Child(go, "Bundle").GetComponent<tk2dUIToggleButton>().IsOn = false;
			Child(go, "Coin").GetComponent<tk2dUIToggleButton>().IsOn = false;
			// The sale countdown row moves and hides as one.
			Child(go, "weekendSaleTimeTitle").transform.SetParent(Child(go, "weekendSaleTimeRoot").transform, false);
			Child(go, "weekendSaleTime").transform.SetParent(Child(go, "weekendSaleTimeRoot").transform, false);
			break;
		case "CoinGetAnim":
			go.AddComponent<tk2dSprite>().SetSprite("coin_get");
			break;
		case "TipPopup":
			Sprite(go, "beforeBuying", "tip_before_buying");
			Sprite(go, "afterBuying", "tip_after_buying");
			break;
		case "LevelScene":
			tk2dUIScrollPage pager = Child(go, "pager").GetComponent<tk2dUIScrollPage>();
			pager.packageWidth = 3;
			pager.packageHeight = 4;
			typeof(tk2dUIScrollPage).GetField("levelPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pager, "LevelItem");
			Sprite(go, "rightBtn", "btn_right");
			Sprite(go, "leftBtn", "btn_left");
			Sprite(go, "blocker", "input_blocker");
			break;
		case "LevelItem":
			go.AddComponent<BoxCollider>();
			break;
		case "PlayScene":
			// The HUD parts the settings switch hold their texts.
			Child(go, "playTime").transform.SetParent(Child(go, "timerRoot").transform, false);
			Child(go, "remainCount").transform.SetParent(Child(go, "leftTileRoot").transform, false);
			Child(go, "missionText").transform.SetParent(Child(go, "goalRoot").transform, false);
			// The tutorial's text and its backing sit under the root the tutorial shows and hides.
			GameObject tutorial = Child(go, "controller");
			Child(tutorial, "tutorialText").transform.SetParent(Child(tutorial, "tutorialTextRoot").transform, false);
			Child(tutorial, "tutorialTextBg").transform.SetParent(Child(tutorial, "tutorialTextRoot").transform, false);
			break;
		}
	}
}
