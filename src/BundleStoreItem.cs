/*
 * Shows one three-pack bundle offer in the store and buys it through the in-app store. Init picks
 * the three sub-pack names and the ribbon from the bundle ID, then SetPurchaseState,
 * SetSubPackImages and SetItemState fill the view; UpdateItem repeats only the purchase check and
 * view update. A click on an unowned item runs PurchasePackageBundle with the ID chosen by
 * GetBundleName. On success it refreshes packages and the scene, shows a popup, plays the coin
 * flight from CoinAnimation, then updates the item and raises onPurchased. isWeekendSaleOn is
 * shared by the price display and the product ID choice.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Context = PriveLio.Context;
using Store = PriveLio.Store;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;

using System.Collections.Generic;
using System;
using System.Threading;

using UnityEngine;
using UnityEngine.UI;
//BEGIN USER CODE DIRECTIVES
//END USER CODE DIRECTIVES

public class BundleStoreItem : BMRecycler
{
    [SerializeField]
    private tk2dSlicedSprite bg;

    [SerializeField]
    private tk2dTextMesh titleText;
	[SerializeField]
	private GameObject buyBtn;

	[SerializeField]
	private GameObject mask;

	[SerializeField]
	private tk2dSprite subItem;

	[SerializeField]
	private tk2dSprite subItem2;

	[SerializeField]
	private tk2dSprite subItem3;	

	[SerializeField]
    private BoxCollider buttonCollider;

    [SerializeField]
    private tk2dSprite discountBadge;
    
    [SerializeField]
    private tk2dTextMesh priceText;

    [SerializeField]
    private tk2dTextMesh pressedPriceText;

	[SerializeField]
	private tk2dSprite ribbonSprite;

	/// <summary>
	/// Raised after a successful purchase, once the coin animation has finished and the item has
	/// been updated; may be left null.
	/// </summary>
	public Action onPurchased;

	private string bundleName;

	private bool isPurchased;

	/// <summary>
	/// Setting this only changes the stored flag; the buttons and mask follow it only after
	/// SetItemState runs through Init or UpdateItem.
	/// </summary>
	public bool IsPurchased {
		get {
			return isPurchased;
		}
		set {
			this.isPurchased = value;
		}
	}

	private bool isWeekendSaleOn;

	/// <summary>
	/// A change here reaches the price text and the purchase ID only on the next Init or
	/// UpdateItem.
	/// </summary>
	public bool IsWeekendSaleOn {
		get {
			return isWeekendSaleOn;
		}
		set {
			isWeekendSaleOn = value;
		}
	}

	private const string BUNDLE_ID_1 = "lakemountainfirecoin_bundle1";
	private const string BUNDLE_ID_2 = "harmonybalancelifecoin_bundle2";
	private const string BUNDLE_ID_3 = "forestrainnaturecoin_bundle3";

	/// <summary>
	/// Points at one of the three fixed lists below after Init, and stays empty on a fresh item
	/// whose bundle name matches none of the IDs.
	/// </summary>
	private List<string> subPacks = new List<string> ();
	private List<string> bundle1SubPacks = new List<string> () {"lake", "fire", "mountain"};
	private List<string> bundle2SubPacks = new List<string> () {"balance", "harmony", "life"};
	private List<string> bundle3SubPacks = new List<string> () {"forest", "rain", "nature"};

	/// <summary>
	/// The fields are set first because SetPurchaseState reads both the name and the sale flag
	/// through GetBundleName. For an unknown name subPacks keeps its previous list and the ribbon
	/// sprite is left unchanged.
	/// </summary>
	public void Init(string _bundleName, bool _isWeekendSaleOn = false)
	{
		this.bundleName = _bundleName;
		this.isWeekendSaleOn = _isWeekendSaleOn;

		if (bundleName == BUNDLE_ID_1) {
			subPacks = bundle1SubPacks;
			ribbonSprite.SetSprite ("Badge_ribbon_1");
		} else if (bundleName == BUNDLE_ID_2) {
			subPacks = bundle2SubPacks;
			ribbonSprite.SetSprite ("Badge_ribbon_2");
		}
		else if (bundleName == BUNDLE_ID_3) {
			subPacks = bundle3SubPacks;
			ribbonSprite.SetSprite ("Badge_ribbon_3");
		}

		SetPurchaseState ();
		SetSubPackImages ();
		SetItemState ();
	}

	private void SetSubPackImages(){
		// Each list holds three names, so each sprite gets 'image_box_' plus one name; bundle 1
		// gives image_box_lake, image_box_fire and image_box_mountain.
		Debugger.Assert (subPacks.Count == 3, "BundleStoreItem.SetSubPackImages - subPacks count is wrong");
		subItem.SetSprite ("image_box_" + subPacks [0]);
		subItem2.SetSprite ("image_box_" + subPacks [1]);
		subItem3.SetSprite ("image_box_" + subPacks [2]);	
	}

	/// <summary>
	/// Owned means the wallet holds the bundle under its current ID, or holds every sub-pack
	/// package on its own. Example: bundle 1 with lake_package 1, fire_package 1 and
	/// mountain_package 0 stops at mountain, and the item stays buyable.
	/// </summary>
	private void SetPurchaseState(){
		// Check bundle purchase state
		isPurchased = Wallet.GetItemCount (GetBundleName ()) > 0;

		// Check subpacks purchase state (for weekend sales only)
		if (!isPurchased) {
			// Starts true and is cleared by the first missing sub-pack; with an empty subPacks
			// list the loop never runs and the item counts as owned.
			isPurchased = true;
			foreach (var subPack in subPacks) {
				if (Wallet.GetItemCount (subPack + "_package") == 0) {
					isPurchased = false;
					break;
				}
			}
		}
	}

    /// <summary>
    /// Re-reads the wallet and redraws the buttons and price without reloading the sub-pack images;
    /// OnClickItem calls it after the coin flight.
    /// </summary>
    public void UpdateItem()
    {
		SetPurchaseState ();
		SetItemState ();
	}

	/// <summary>
	/// The buy button and collider are on only while unowned, and the mask shows only once owned.
	/// </summary>
	private void SetItemState(){
		buyBtn.SetActive (!isPurchased);
		mask.SetActive (isPurchased);
		buttonCollider.enabled = !isPurchased;

		string priceString = "$2.99";

		// During a sale the price is $2.99 with the 50 badge, otherwise $9.99 with the other
		// badge; the normal and pressed texts always match.
		if (isWeekendSaleOn) {
			discountBadge.SetSprite ("badge_50");
			priceString = "$2.99";
		} else {
			discountBadge.SetSprite ("Badge_OnlyOneChane");
			priceString = "$9.99";
		}

		priceText.text = priceString;
		pressedPriceText.text = priceString;
	}

	/// <summary>
	/// Extents are half the renderer's bounds size in world units; the Vector2 keeps x and y and
	/// drops z.
	/// </summary>
	public Vector2 GetBGSize(){
		return bg.GetComponent<MeshRenderer> ().bounds.extents;
	}

	/// <summary>
	/// A sale swaps each known bundle ID for its weekend product ID, so BUNDLE_ID_2 becomes
	/// weekendbundle2; without a sale the stored name is used as is.
	/// </summary>
	private string GetBundleName(){
		string resultBundleName = string.Empty;

		if (isWeekendSaleOn) {
			if (bundleName == BUNDLE_ID_1) {
				resultBundleName = "weekendbundle";
			} else if (bundleName == BUNDLE_ID_2) {
				resultBundleName = "weekendbundle2";
			} else if (bundleName == BUNDLE_ID_3) {
				resultBundleName = "weekendbundle3";
			}
		} else {
			resultBundleName = bundleName;
		}

		return resultBundleName;
	}

	private void OnClickItem(tk2dUIItem item)
	{
		BMSoundHelper.Play ("button_common");

		// An owned item only shows the tip popup and starts no purchase.
		if (isPurchased) {
			Scene.ShowPopup ("TipPopup");
		} else {
            // The store popup is captured now, so the delayed coin UI refresh below reaches this
            // same popup; it stays null when no popup is open.
            GameObject currentPopup = Scene.CurrentPopup ();
            StorePopupHandler storePopup = null;

            if (currentPopup != null) {
                storePopup = currentPopup.GetComponent <StorePopupHandler> ();
                storePopup.coinUI.InvalidateCoinCount ();
				storePopup.coinUI.SetItemChangeAction (false);
            }

            // On success the order is Director.SetupPackages, the scene message, the coin refresh,
            // then the tip popup. The coin flight starts from the popup's callback, and UpdateItem
            // runs only after the flight, so the mask appears at its end. On failure nothing
            // further happens.
            PurchasePackageBundle (GetBundleName (), success => {
                if (success) {
					Director.SetupPackages ();
                    SendMessageToScene ();
                    SendRefreshMessageToScene ();

                    Scene.ShowPopup ("TipPopup", null, (parm) => {
                        CoinAnimation (() => {
                            UpdateItem ();

                            if (onPurchased != null) {
                                onPurchased ();
                            }

                            // 아이템뷰 업데이트
                            TaskManager.DoSecondsAfter (() => {
                                // Runs one second after the flight and is skipped when no popup
                                // was open at click time.
                                if (storePopup != null) {
                                    storePopup.SetCoinUI (false, true);
                                }
                            }, 1.0f);
                        }, 3);
                    });
                }
            });
        }
	}

	/// <summary>
	/// Locks the scene with a loading text, asks the store to buy the shop item's price ID, and
	/// unlocks on either result. Only on success is each reward added to the wallet with source
	/// 'iap' and saved; the callback then receives the result.
	/// </summary>
	private void PurchasePackageBundle(string bundleName, Action<bool> callback = null){
		ShopItem shopItem = Context.UncleBill.GetShopItemByID (bundleName);
		Debugger.Assert (shopItem != null, "PurchasePackage - Shop item is null");

		// loading window
		Scene.Lock ("Loading...");

		Store.UncleBill.AskForBuy (shopItem.GetPriceID (), shopItem.consumable, success => {
			// loading window
			Scene.Unlock ();

			if (success) {
				foreach (var item in shopItem.rewards) {
					Wallet.Gain(item.itemId, item.count, "iap");
				}

                Wallet.Save ();
			}

			if (callback != null) {
				callback (success);
			}
		});
	}

	/// <summary>
	/// Flies count pooled coin sprites from the first sub-item image to the store popup's coin
	/// icon, and calls callback when the sequence ends.
	/// </summary>
	private void CoinAnimation(Action callback = null, int count = 3)
	{
		// Without the store popup there is no coin flight, so the callback runs at once.
		if (Scene.CurrentPopup() == null || Scene.CurrentPopup().GetComponent<StorePopupHandler>() == null) {
			if (callback != null) {
				callback();
			}
			return;
		}

		Scene.CurrentPopup().GetComponent<StorePopupHandler>().SetCoinUI(true, false);

     	Transform fromCoin = subItem.transform;
		StorePopupHandler storePopup = Scene.CurrentPopup().GetComponent<StorePopupHandler>();

		GameObject moveCoin = storePopup.moveCoin;
		Vector3 newPosition = fromCoin.position;
		newPosition.z = -7;

		moveCoin.transform.position = newPosition;
		Vector3 targetPosition = storePopup.coinUISpriteTr.position;

		GameObject coinAnimation = null;
		Vector3 addCoinStartPos = newPosition;

		storePopup.coinGetAnimation.SetActive(false);
		storePopup.coinGetAnimation.transform.position = targetPosition;

		List<GameObject> animationCoinList = new List<GameObject>();

		// The completion handler returns every pooled coin, shows the coin-get effect at the coin
		// icon and refreshes the count, and only then calls callback.
		Sequence seqAni = new Sequence(new SequenceParms().Id("coinani").OnComplete((data) => {
			for(int i = 0; i < animationCoinList.Count; i++) {
				BMPool.Abandon(animationCoinList[i]);
			}

			storePopup.coinGetAnimation.SetActive(true);
			storePopup.coinUI.InvalidateCoinCount();

			if(callback != null) {
				callback();
			}
		}));

		// Each coin moves in straight lines through a point one unit left of and one unit above
		// its start to the coin icon, all at z -50.1.
		Vector3[] path = new Vector3[] {
			new Vector3(addCoinStartPos.x-1.0f, addCoinStartPos.y + 1.0f, -50.1f),
			new Vector3(targetPosition.x, targetPosition.y, -50.1f)
		};

		for(int i = 0; i < count; i++) {
			coinAnimation = BMPool.GetItem("CoinGetAnim", moveCoin.transform.parent);

			if(coinAnimation != null) {

				coinAnimation.transform.position = new Vector3(addCoinStartPos.x, addCoinStartPos.y, -50.1f);
				coinAnimation.transform.localScale = Vector3.one;
				coinAnimation.transform.eulerAngles = Vector3.zero;

				animationCoinList.Add(coinAnimation);

				// Coin i starts at 0.5 + 0.2·i seconds and flies for 1 second; with count 3 the
				// starts are 0.5, 0.7 and 0.9, so the last lands at 1.9. A coin the pool fails to
				// give is skipped.
				seqAni.Insert(i * 0.2f + 0.5f, HOTween.To(coinAnimation.transform, 
					1.0f, new TweenParms().Prop("position",
						new PlugVector3Path(path, EaseType.Linear, PathType.Linear))));
			}
		}

		// The sound plays at 1.2 seconds, while the first coin, which started at 0.5, is still in
		// flight.
		seqAni.InsertCallback(1.2f, () => {
			BMSoundHelper.Play("coin_get");
		});

		seqAni.Play();
	}

    /// <summary>
    /// Only the package and level scenes get a message here; MainScene and any other scene name are
    /// ignored.
    /// </summary>
    private void SendMessageToScene()
    {
        Debugger.Assert(Scene.CurrentScene() != null, "BundleStoreItem.SendMessageToScene - Scene.CurrentScene is null");

        switch (Scene.CurrentScene().name) {
        case "MainScene":
            break;

        case "PackageScene":
			Scene.SendMessage<PackageSceneHandler> ("UpdatePackageList");
            break;

        case "LevelScene":
            Scene.SendMessage<LevelSceneHandler> ("SwitchUIWithAd", false);
            break;
        }
    }

	/// <summary>
	/// Asks the current scene's handler to refresh its coin display; in PlayScene the play
	/// overlay's coin UI is invalidated directly through PlayOverlayHandler.Instance.
	/// </summary>
	private void SendRefreshMessageToScene()
	{
		Debugger.Assert (Scene.CurrentScene () != null, "StoreItem.SendMessageToScene - Scene.CurrentScene is null");

		switch (Scene.CurrentScene ().name) {

		case "MainScene":
			Scene.SendMessage<MainSceneHandler> ("RefreshCoinUI");
			break;
		case "PackageScene":
			Scene.SendMessage<PackageSceneHandler> ("RefreshCoinUI");
			break;
		case "LevelScene":
			Scene.SendMessage<LevelSceneHandler> ("RefreshCoinUI");
			break;
		case "QuestScene":
			Scene.SendMessage<QuestSceneHandler> ("RefreshCoinUI");
			break;
		case "PlayScene":
			{
				PlayOverlayHandler savePlayOverlayHandler = GameObject.FindWithTag("_OverlayRoot").GetComponentInChildren<PlayOverlayHandler>();
				PlayOverlayHandler.Instance.GetCoinUI.InvalidateCoinCount();
			}
			break;
		}
	}

    /// <summary>
    /// Plays the click sound and shows the same tip popup as an owned item.
    /// </summary>
    private void OnClickAdfreeIcon()
    {
        BMSoundHelper.Play("button_common");
        Scene.ShowPopup("TipPopup");
    }
}
