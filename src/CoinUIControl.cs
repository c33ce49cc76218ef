/*
 * Looks up the coin prices of hint, shuffle and stuck actions and shows the wallet's coin count in
 * a text mesh. Prices come from a resource table that is parsed once, and each price row is picked
 * by how many times that action has been used, a count kept in PlayerPrefs. Each instance
 * subscribes to the wallet's item-changed callback in Awake and unsubscribes through
 * SetItemChangeAction(false) in OnDestroy. A negative coin change spawns a coin-drop prefab under
 * the coin icon, replacing the previous one. The shop button pauses any play scene until the store
 * popup's callback resumes it.
 */
using UnityEngine;

public class CoinCondition
{
	public int index;
	public int hint;
	public int shuffle;
	public int stucked;

	public CoinCondition()
	{

	}

	/// <summary>
	/// param needs at least four elements in the order index, hint, shuffle, stucked; a shorter
	/// array throws IndexOutOfRangeException.
	/// </summary>
	public CoinCondition(int[] param)
	{
		index = param[0];
		hint = param[1];
		shuffle = param[2];
		stucked = param[3];
	}
}

public class CoinUIControl : MonoBehaviour
{
    public Transform iconCoinTr;
    GameObject resCoinDownObj;

	/// <summary>
	/// Cache shared by all instances; the CoinCondition getter fills it on first read and never
	/// reloads it.
	/// </summary>
	static CoinCondition[] coinCondition = null;

	public static CoinCondition[] CoinCondition
	{
		get
		{
			if(coinCondition == null)
			{
				TextAsset storedCoinData = Resources.Load("CoinSystem/Req_Coin_Table") as TextAsset;
				string[] lineArrayList = storedCoinData.text.Split('\n');

				// The last piece after splitting on '\n' is never parsed, so the final row counts
				// only when the file ends with a newline; "a\nb\n" gives three pieces and two
				// rows.
				int rowCount = lineArrayList.Length - 1;

				coinCondition = new CoinCondition[rowCount];

				for (int i = 0; i < rowCount; i++)
				{
					// Each row needs four comma-separated integers; int.Parse throws
					// FormatException on a non-numeric field such as a header.
					string[] commaArrayList = lineArrayList[i].Split(',');
					int[] coinList = { 
						int.Parse(commaArrayList[0]), 
						int.Parse(commaArrayList[1]), 
						int.Parse(commaArrayList[2]),
						int.Parse(commaArrayList[3]) };

					coinCondition[i] = new CoinCondition(coinList);
				}
			}

			return coinCondition;
		}
	}

	/// <summary>
	/// The use counts are saved right away so prices carry over between sessions.
	/// </summary>
	public static int useHintCount
	{
		get
		{
			return PlayerPrefs.GetInt("useHintCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("useHintCount", value);
			PlayerPrefs.Save();
		}
	}

	public static int useShuffleCount
	{
		get
		{
			return PlayerPrefs.GetInt("useShuffleCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("useShuffleCount", value);
			PlayerPrefs.Save();
		}
	}

	public static int useStuckedCount
	{
		get
		{
			return PlayerPrefs.GetInt("useStuckedCount", 0);
		}
		set
		{
			PlayerPrefs.SetInt("useStuckedCount", value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Setting all three counts to zero brings every price back to the table's first row.
	/// </summary>
	public static void ResetPrice()
	{
		useHintCount = 0;
		useShuffleCount = 0;
		useStuckedCount = 0;
	}

	/// <summary>
	/// A use count past the table's end is clamped to the last row: with 3 rows and useHintCount 5,
	/// the hint price of row 2 is returned; with useHintCount 1, row 1.
	/// </summary>
	public static int GetPriceHint
	{
		get
		{
			if (useHintCount >= CoinCondition.Length)
			{
				return CoinCondition[CoinCondition.Length - 1].hint;
			}			
			else
			{
				return CoinCondition[useHintCount].hint;
			}
		}
	}

	public static int GetPriceShuffle
	{
		get
		{
			if (useShuffleCount >= CoinCondition.Length)
			{
				return CoinCondition[CoinCondition.Length - 1].shuffle;
			}
			else
			{
				return CoinCondition[useShuffleCount].shuffle;
			}
		}
	}

	public static int GetPriceStuck
	{
		get
		{
			if (useStuckedCount >= CoinCondition.Length)
			{
				return CoinCondition[CoinCondition.Length - 1].stucked;
			}
			else
			{
				return CoinCondition[useStuckedCount].stucked;
			}
		}
	}

	public static int GetCoinCount
	{
		get
		{
			return PriveLio.Wallet.GetItemCount("coin");
		}
	}

	public tk2dTextMesh txtCoin;
	/// <summary>
	/// Whether this instance's handler is subscribed to the Wallet.
	/// </summary>
	bool regist = false;

	/// <summary>
	/// When false, OnMsgItemChange still runs but leaves txtCoin unchanged.
	/// </summary>
	public bool IsAutoUpdate { get; set; }

	public void InvalidateCoinCount()
	{
		txtCoin.text = PriveLio.Wallet.GetItemCount("coin").ToString();
	}

    GameObject prevCoinObj;

	// Use this for initialization
	void Awake()
	{
		IsAutoUpdate = true;
		// The regist guard keeps this instance subscribed at most once, which SetItemChangeAction
		// also relies on.
		if (!regist)
		{
			regist = true;
			PriveLio.Wallet.itemChangedCallback += OnMsgItemChange;
		}
		// The prefab is loaded once per instance and reused for every drop effect.
		resCoinDownObj = Resources.Load("CoinSystem/CoinDrop") as GameObject;
	}

	/// <summary>
	/// Runs for every wallet item change. Only a negative count on "coin" spawns the drop effect,
	/// but the label refresh happens for any item while IsAutoUpdate is true.
	/// </summary>
	void OnMsgItemChange(InventoryItem item, int count)
	{

		if (item.name == "coin" && count < 0)
		{
            // Only one drop effect exists at a time; the earlier one is destroyed first.
            if(prevCoinObj != null)
            {
                Destroy(prevCoinObj.gameObject);
            }
			//Instantiate Coin down prefab
			prevCoinObj = Instantiate(resCoinDownObj) as GameObject;
			
			// If the icon is not assigned, it is found in the scene by path and kept in the field
			// for later calls.
			if(iconCoinTr == null)
			{
				iconCoinTr = GameObject.Find("Logo/iconCoin").transform;
			}
			//Set object as parent
			prevCoinObj.transform.parent = iconCoinTr;
			// Places the effect at the icon's centre, one unit back along local z.
			prevCoinObj.transform.localPosition = new Vector3(0, 0, -1);
		}

        Debug.Log("auto update: " + IsAutoUpdate);
		if (IsAutoUpdate)
		{
			InvalidateCoinCount();
		}
	}

	// Update is called once per frame
	void Update()
	{

	}

	void OnDestroy()
	{
		// Also sets IsAutoUpdate to false and removes the handler, so the wallet stops calling
		// into this destroyed object.
		SetItemChangeAction(false);
	}

	public void OnClickShop()
	{
		// Show popup method for Coins
		PlaySceneHandler playScene = Scene.CurrentScene().GetComponent<PlaySceneHandler>();
		// A scene without PlaySceneHandler opens the store without pausing or resuming.
		if (playScene != null)
		{
			playScene.PauseGame();
		}

		// The game stays paused until the callback given to ShowPopup runs.
		Scene.ShowPopup("StorePopup", null, (obj) =>
		{
			if (playScene != null)
			{
				playScene.ResumeGame();
			}
		});			
    }

	/// <summary>
	/// Turns the label refresh and the wallet subscription on or off together; regist makes
	/// repeated calls with the same value do nothing.
	/// </summary>
	public void SetItemChangeAction(bool isActive)
	{
		IsAutoUpdate = isActive;
		if(isActive && regist == false)
		{
			regist = true;
			PriveLio.Wallet.itemChangedCallback += OnMsgItemChange;
		}
		if(isActive == false && regist)
		{
			regist = false;
			PriveLio.Wallet.itemChangedCallback -= OnMsgItemChange;
		}
	}
}
