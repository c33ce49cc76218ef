using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Data;
using PriveLio.Context;

/// <summary>
/// Startup object: sets up the platform, ads and packs, sends the player to the tutorial or the
/// main scene, and saves when the app is paused.
/// </summary>
public class Director : MonoBehaviour 
{
	#region Variables (static)

	/// <summary>
	/// 게임 평가 팝업이 있는지. 게임 재시작과 다음 레벨시 평가 팝업이 안뜨도록 체크
	/// </summary>
	public static bool isRatePopupOpened = false;

	/// <summary>
	/// Cache shared across scenes, keyed "lv_thumb_{pack}_{level}"; entries are only ever added.
	/// </summary>
	public static Dictionary<string, Mesh> levelMeshes = new Dictionary<string, Mesh>();

	public static Director instance;
	public const bool IS_DEPLOY_COIN_UI = true;
	/// <summary>
	/// Set when the daily puzzle being played was unlocked by a video.
	/// </summary>
	public static bool isDailyAd = false;
	#endregion


	#region MonoBehaviour

	void Awake()
	{
		instance = this;
		if (Application.systemLanguage == SystemLanguage.Korean)
		{
			if (!BMTerms.IsTermsAgree())
			{
				BMTerms.ShowTerms();
			}
		}

		PriveLio.Platform.Init();
		Scene.EnableAndroidEscapeEvent = true;

		// 멀티터치를 비활성화 합니다.
		Input.multiTouchEnabled = false;
	}

	void Start ()
	{
		// Players marked rich by the store get no interstitials and no banner.
		if (PriveLio.Store.UncleBill.IsRich)
		{
			AdManager.Stop();
			BannerAnchor.BannerActive = false;
		}
		else
		{
			AdManager.Run();
			BannerAnchor.BannerActive = true;

		}

		// 최초 실행시엔 Package, Level에 대한 정보를 초기화 해준다.
		if (BMPlatform.isFirstRun == true)
		{
			InitializePackages();
		}

		// Runs on every start, so packs unlocked by stars or by purchase are opened again after a
		// fresh install.
		SetupPackages();
		PriveLio.Quest.QuestManager.Start();

		// 튜토리얼을 진행하지 않았다면 Play씬을 불러온다.
		if (DataContainer<Root>.Data.gameData.record.isTutorialClear == false)
		{		
			// Recorded before the tutorial, so a new player is stamped with the current version.
			DataContainer<Root>.Data.gameData.record.lastUpdateVersion = Application.version;
			DataContainer<Root>.Data.gameData.SaveContext();

			// Holds off interstitials for 180 seconds so no ad interrupts the tutorial.
			AdManager.SkipInterstitial(180f);
			Scene.ChangeTo("PlayScene", new object[] { 0, 0 });
		}
		else
		{
			Scene.ChangeTo("MainScene");
		}

		// 첫 실행시 indicator가 회전 하는 버그 수정
		StartCoroutine(CoStopIndicator());
	}

	/// <summary>
	/// Expects every pack to have at least one level; an empty levels array throws on levels[0].
	/// </summary>
	void InitializePackages()
	{
		Package[] packs = DataContainer<Root>.Data.packages;
		for (int scanPackIndex = 0; scanPackIndex < packs.Length; scanPackIndex++)
		{
			// 패키지 내에 0번째 레벨을 우선 개방한다.
			packs[scanPackIndex].levels[0].record.isOpened = true;
			packs[scanPackIndex].levels[0].SaveContext();

			// 나머지 레벨은 모두 잠금설정
			for (int scanLevelIndex = 1; scanLevelIndex < packs[scanPackIndex].levels.Length; scanLevelIndex++)
			{
				packs[scanPackIndex].levels[scanLevelIndex].record.isOpened = false;
				packs[scanPackIndex].levels[scanLevelIndex].SaveContext();
			}
			packs[scanPackIndex].SaveContext();
		}
	}

	/// <summary>
	/// Check all packages for unlocking
	/// </summary>
	public static void SetupPackages()
	{
		Package[] packages = DataContainer<Root>.Data.packages;

		for (int packIndex = 0; packIndex < packages.Length; packIndex++)
		{
			if (packages[packIndex].record.isLocked == true)
			{
				if (packages[packIndex].needStarCount == 0)
				{
					packages[packIndex].record.isLocked = false;

					packages[packIndex].levels[0].record.isOpened = true;
					packages[packIndex].levels[0].SaveContext();

					packages[packIndex].SaveContext();
				}
				else if (DataContainer<Root>.Data.TotalStarCount >= packages[packIndex].needStarCount ||
					PriveLio.Wallet.GetItemCount(packages[packIndex].display.ToLower() + "_package") > 0)
				{
					packages[packIndex].record.isLocked = false;

					packages[packIndex].levels[0].record.isOpened = true;
					packages[packIndex].levels[0].SaveContext();

					packages[packIndex].SaveContext();
				}
			}
		}
	}

	IEnumerator CoStopIndicator()
	{
		yield return null;
		CommonFunc.HideIndicator();

		DWATTLight.logEvent ("LoadCompleteTime", Time.realtimeSinceStartup.ToString(), "OUT");
	}

	/// <summary>
	/// 패키지의 레벨 썸네일 메쉬는 한번만 로딩한다.
	/// </summary>
	/// <param name="packNum">Pack number.</param>
	/// <param name="callback">Callback.</param>
	public static void BuildLevelMeshDic(int packNum, System.Action callback = null)
	{
		TaskManager.StartCoroutine(CoBuildLevelMeshDic(packNum, callback));
	}

	static IEnumerator CoBuildLevelMeshDic(int packNum, System.Action callback = null)
	{
		yield return null;

		CommonFunc.ShowIndicator();

		Package pack = DataContainer<Root>.Data.packages[packNum];
		for (int index = 0; index < pack.levels.Length; index++)
		{
			string meshName = "lv_thumb_" + packNum + "_" + index;
			// Already loaded thumbnails are skipped. A missing resource is still stored as null,
			// so it is not looked up again.
			if (levelMeshes.ContainsKey(meshName))
				continue;

			Mesh mesh = Resources.Load("thumb/" + meshName) as Mesh;
			levelMeshes.Add(meshName, mesh);
		}

		CommonFunc.HideIndicator();

		if (callback != null)
			callback();
	}

	/// <summary>
	/// A new coin counter under parent at depth z, shown by that screen's camera.
	/// </summary>
	public GameObject CreateCoinUI(Camera cam, Transform parent, float z)
	{
		GameObject coinUI = Instantiate(Resources.Load("CoinUI")) as GameObject;
		coinUI.transform.parent = parent;
		coinUI.transform.localPosition = new Vector3(0f, 0f, z);
		return coinUI;
	}
	#endregion


	#region Event

	void OnApplicationPause(bool isPause)
	{
		if (isPause)
		{
			SavePackageData();

			// The alarm is registered when the app goes to the background and removed when it
			// comes back.
			MahjongAlarm.Register();
		}
		else
		{
			MahjongAlarm.Unregister();
		}
	}

	void OnApplicationQuit()
	{
		MahjongAlarm.Register();
	}

	/// <summary>
	/// 패키지에 대한 정보를 저장한다.
	/// 게임을 나갈 떄 수행되지 않는 버그가 존재하기에, 백그라운드에 도달했을 때 저장한다.
	/// </summary>
	void SavePackageData()
	{
		Package[] packs = DataContainer<Root>.Data.packages;
		for (int packIndex = 0; packIndex < packs.Length; packIndex++)
		{
			for (int levelIndex = 0; levelIndex < packs[packIndex].levels.Length; levelIndex++)
			{
				packs[packIndex].levels[levelIndex].SaveContext();
			}
			packs[packIndex].SaveContext();
		}
	}
	#endregion
}
