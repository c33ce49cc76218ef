// The asset table: what Unity would build from scenes and prefabs. Each name the game loads gets a
// builder that makes the root object with its component and sets the few values a scene would hold.
using System;
using System.Linq;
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
		"TileUI", "PackageItem", "LevelItem", "DayItem", "DailyPaint", "DailyPiece", "QuestItem", "QuestBanner",
		"CoinStoreItem", "BundleStoreItem", "CoinUI", "CoinGetAnim", "BlockMatch", "CoinSystem/CoinDrop",
	};

	public static void Register()
	{
		EngineHost.RegisterScene("Empty", () => Build("Empty", typeof(EmptyScene)));
		EngineHost.RegisterScene("Loading", () => Build("Loading", typeof(LoadingHandler)));
		EngineHost.RegisterScene("Play", () => Build("Director", typeof(Director)));
		EngineHost.RegisterScene("Splash", () => Build("Splash", typeof(Splash)));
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
	/// The values a scene or prefab would hold.
	/// </summary>
	static void Setup(GameObject go)
	{
		switch (go.name)
		{
		case "TileUI":
			go.AddComponent<BoxCollider>();
			go.AddComponent<tk2dUIItem>();
			break;
		}
	}
}
