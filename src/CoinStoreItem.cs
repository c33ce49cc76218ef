/*
 * Shows one coin offer in the store: either a free reward paid for by watching a video ad, or a
 * coin pack bought through the in-app store. Init chooses the kind from the amount, and
 * SetItemState draws the price, sprite, scale and bonus arrow from the static tables keyed by that
 * amount. A click runs ShowAdAndGetReward or PurchaseItem. On success the wallet is credited and
 * CoinAnimation flies coins to the store popup's coin icon. SendMessageToScene then refreshes the
 * scene's coin display, and the popup's coin UI is reset one second later.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Context = PriveLio.Context;
using Store = PriveLio.Store;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;

using System.Collections;
using System.Collections.Generic;
using System;
using System.Threading;

using UnityEngine;
using UnityEngine.UI;
//BEGIN USER CODE DIRECTIVES
//END USER CODE DIRECTIVES

public class CoinStoreItem : BMRecycler
{
    /// <summary>
    /// REWARD items are earned by watching a video; PURCHASE items are bought.
    /// </summary>
    public enum Type
    {
        REWARD,
        PURCHASE
    }

    [SerializeField]
    private tk2dSlicedSprite bg;

    [SerializeField]
    private GameObject itemImageRoot;

    [SerializeField]
    private tk2dSprite itemImage;

    [SerializeField]
    private tk2dTextMesh titleText;

    [SerializeField]
    private GameObject adFreeTextRoot;

    [SerializeField]
    private GameObject buttonMask;

    [SerializeField]
    private tk2dTextMesh buttonText;

    [SerializeField]
    private tk2dTextMesh buttonDownText;

    [SerializeField]
    private BoxCollider buttonCollider;

    [SerializeField]
    private tk2dSlicedSprite buttonDownSprite;

    [SerializeField]
    private tk2dSlicedSprite buttonUpSprite;

    [SerializeField]
    private GameObject btnWatchAd;

    [SerializeField]
    private GameObject exclamationMark;

    [SerializeField]
    private BoxCollider exclamationMarkCollider;

    [SerializeField]
    private GameObject arrowRoot;

    [SerializeField]
    private tk2dSprite arrowValue;

    public Action onPurchased;
    public static int premiumCount = 0;

    /// <summary>
    /// True for purchase items; for reward items it mirrors whether a video could be shown at the
    /// last SetItemState.
    /// </summary>
    public bool IsPurchasePossible { get; private set; }
    /// <summary>
    /// Also the number of coins credited for a reward and the key into every table below.
    /// </summary>
    public int CoinAmount { get ; set; }

    private Type type;
    private string itemId;

    /// <summary>
    /// All four tables use the same five amounts as keys. A new purchase amount must be added to
    /// coinTable, coinSpriteTable and itemIdTable, and to moreAmountTable unless it is 200, or the
    /// dictionary indexers throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<int, float> coinTable = new Dictionary<int, float> {
        { 200,  1.99f },
        { 700,  4.99f },
        { 1000, 7.99f },
        { 1500, 10.99f },
        { 3000, 19.99f }
    };

    private static Dictionary<int, string> coinSpriteTable = new Dictionary<int, string> {
        { 200,  "coin_2" },
        { 700,  "coin_3" },
        { 1000, "coin_4" },
        { 1500, "coin_5" },
        { 3000, "coin_6" }
    };

    /// <summary>
    /// Maps an amount to the shop item ID that PurchaseItem looks up.
    /// </summary>
    private static Dictionary<int, string> itemIdTable = new Dictionary<int, string> {
        { 200,  "200coins" },
        { 700,  "700coins" },
        { 1000,  "1000coins" },
        { 1500,  "1500coins" },
        { 3000,  "3000coins" }
    };

    private static Dictionary<int, string> moreAmountTable = new Dictionary<int, string> {
        { 200,  "25" },
        { 700,  "40" },
        { 1000,  "25" },
        { 1500,  "35" },
        { 3000,  "50" }
    };

    public Type CoinType { get { return type; } }

    /// <summary>
    /// Any amount above 10 is a purchase and must be a table key; 10 or less is a reward under the
    /// fixed ID '10coins'. Example: Init(700) gives PURCHASE with itemId 700coins, and Init(10)
    /// gives REWARD.
    /// </summary>
    public void Init(int amount)
    {
        CoinAmount = amount;

        if (amount > 10) {
            this.type = Type.PURCHASE;
            this.itemId = CoinStoreItem.itemIdTable [amount];
        } else {
            this.type = Type.REWARD;
            this.itemId = "10coins";
        }

        SetItemState ();
    }

    public void UpdateItem()
    {
        SetItemState ();
    }

    private void SetItemState()
    {
        // Reset on every call because the reward branch overrides it and the item may be reused
        // with a different amount.
        IsPurchasePossible = true;

        // The scale is reset here because only the 1500 and 3000 branches shrink the image.
        itemImage.scale = Vector3.one;

        if (type == Type.REWARD) {
            IsPurchasePossible = Context.AdManager.IsPossibleToShowVideo ();

            // Reward items show the watch-ad button, empty price texts, red buttons and no bonus
            // arrow.
            itemImage.SetSprite ("coin_1");
            buttonText.text = string.Empty;
            buttonDownText.text = string.Empty;
            buttonDownSprite.SetSprite ("btn_red_p");
            buttonUpSprite.SetSprite ("btn_red");
            btnWatchAd.SetActive (true);
            arrowRoot.SetActive(false);
        } else {
            // The price is a dollar sign followed by the table value; 700 gives 4.99.
            buttonText.text = "$" + coinTable [this.CoinAmount];
            buttonDownText.text = "$" + coinTable [this.CoinAmount];
            itemImage.SetSprite(coinSpriteTable[this.CoinAmount]);
            buttonDownSprite.SetSprite ("btn_green_p");
            buttonUpSprite.SetSprite ("btn_green");

            // The two largest packs get smaller images, at 80% and 70%.
            if(this.CoinAmount == 1500) {
                itemImage.scale = new Vector3(0.8f, 0.8f, 1.0f);
            } else if(this.CoinAmount == 3000) {
                itemImage.scale = new Vector3(0.7f, 0.7f, 1.0f);
            }

            btnWatchAd.SetActive(false);

			// Every pack but 200 shows a bonus arrow named 'Badge_arrow_' plus the table text;
			// 1500 gives Badge_arrow_35.
			if (this.CoinAmount == 200) {
				arrowRoot.SetActive (false);
			} else {
				arrowRoot.SetActive (true);
				arrowValue.SetSprite ("Badge_arrow_" + CoinStoreItem.moreAmountTable [this.CoinAmount]);
			}
        }

        // The title shows the coin amount for both kinds.
        titleText.text = this.CoinAmount.ToString();
    }

	/// <summary>
	/// Half the background renderer's bounds in world units, x and y only.
	/// </summary>
	public Vector2 GetBGSize(){
		return bg.GetComponent<MeshRenderer> ().bounds.extents;
	}

    private void OnClickItem()
    {
        BMSoundHelper.Play ("button_common");
        // The popup is captured at click time so the one-second delayed coin UI reset reaches it;
        // it is null when none is open.
        GameObject currentPopup = Scene.CurrentPopup ();
        StorePopupHandler storePopup = null;

        if (currentPopup != null) {
            storePopup = currentPopup.GetComponent <StorePopupHandler> ();
            storePopup.coinUI.InvalidateCoinCount ();
			storePopup.coinUI.SetItemChangeAction (false);
        }

        switch (type) {
        case CoinStoreItem.Type.REWARD:
            // The reward credits CoinAmount coins with source 'ads' and saves before any
            // animation, so the wallet is already updated while the flight plays.
            this.ShowAdAndGetReward (success => {
                if(success) {

                    Wallet.Gain("coin", CoinAmount, "ads");
                    Wallet.Save();

                    CoinAnimation(()=> {
                        SendMessageToScene();

                        // 아이템뷰 업데이트
                        TaskManager.DoSecondsAfter(() =>{
                            if(storePopup != null) {
                                storePopup.SetCoinUI(false, true);
                            }
                        }, 1.0f);
                    });
                }
            });
            break;

        case CoinStoreItem.Type.PURCHASE:
            // PurchaseItem has already credited and saved the rewards; the tip popup comes first,
            // and the coin flight starts from its callback.
            this.PurchaseItem (success => {
                if(success) {
                    Scene.ShowPopup ("TipPopup", null, (parm) => {
                        CoinAnimation(()=> {
                            SendMessageToScene();

                            // 아이템뷰 업데이트
                            TaskManager.DoSecondsAfter(() =>{
                                if(storePopup != null) {
                                    storePopup.SetCoinUI(false, true);
                                }
                            }, 1.0f);
                        });
                    });
                }
            });
            break;
        }
    }

    /// <summary>
    /// Flies the single moveCoin to the coin icon and credits 10 coins near the end. With dur 1 the
    /// position and scale tweens take 0.8 s, the coins are added at 0.9 s, and at 1.0 s the coin is
    /// hidden, the UI is reset and the scene is refreshed.
    /// </summary>
    private IEnumerator CoGainAnimation(float dur = 1.0f)
    {
        Transform fromCoin = itemImage.transform;
        StorePopupHandler storePopup = Scene.CurrentPopup().GetComponent<StorePopupHandler>();
        GameObject moveCoin = storePopup.moveCoin;

        moveCoin.SetActive (true);

        Vector3 newPosition = fromCoin.position;
        newPosition.z = -7;

        moveCoin.transform.position = newPosition;
        Vector3 targetPosition = storePopup.coinUISpriteTr.position;

        HOTween.To(moveCoin.transform, dur - 0.2f, new TweenParms().Prop("position", targetPosition).Ease(EaseType.EaseInQuad));
        HOTween.To(moveCoin.transform, dur - 0.2f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseInQuad));

        yield return new WaitForSeconds(dur - 0.1f);

        Wallet.Gain("coin", 10, "ads");
        Wallet.Save ();

        yield return new WaitForSeconds(0.1f);

        moveCoin.SetActive (false);
        storePopup.SetCoinUI (false, true);

        SendMessageToScene();

        yield return null;
    }

    /// <summary>
    /// Expects the current popup to hold a StorePopupHandler. Coins start from the item image; coin
    /// i starts at 0.5 + 0.2·i s and flies for 1 s, the sound plays at 1.2 s, and the completion
    /// handler returns the pooled coins, shows the coin-get effect, refreshes the count and then
    /// calls callback.
    /// </summary>
    private void CoinAnimation(Action callback = null, int count = 3)
    {
        Scene.CurrentPopup().GetComponent<StorePopupHandler>().SetCoinUI(true, false);

        Transform fromCoin = itemImage.transform;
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

        // The path runs through a point one unit up and to the left of the start, then to the
        // icon, all at z -50.1.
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

				seqAni.Insert(i * 0.2f + 0.5f, HOTween.To(coinAnimation.transform, 1.0f, new TweenParms().Prop("position",
                    new PlugVector3Path(path, EaseType.Linear, PathType.Linear))));
            }
        }

        seqAni.InsertCallback(1.2f, () => {
            BMSoundHelper.Play("coin_get");
        });

        seqAni.Play();
    }

    /// <summary>
    /// When no video can be shown it returns without calling callback, so the click has no further
    /// effect. After any video result it calls SkipInterstitial(30) and logs the reward event with
    /// 10 before passing success on.
    /// </summary>
    private void ShowAdAndGetReward(Action<bool> callback = null)
    {
		if (!Context.AdManager.IsPossibleToShowVideo()) {
			return;
		}

        Context.AdManager.ShowVideo ("videoReward", success => {
            // 광고 보기 보상을 받을 때 스킵 인터스팁 가능 시점 다시 초기화
            Context.AdManager.SkipInterstitial(30.0f);

            DWATTHelper.logEvent("economy", "StorePopup", "rewardAds", 10);

            if (callback != null) {
                callback(success);
            }
        });
    }

    /// <summary>
    /// Locks the scene while the store handles the buy and unlocks on any result. Only on success
    /// is each reward credited with source 'iap' and saved before the callback runs.
    /// </summary>
    private void PurchaseItem(Action<bool> callback = null)
    {
        ShopItem shopItem = Context.UncleBill.GetShopItemByID (itemId);
        Debugger.Assert (shopItem != null, "PurchasePackage - Shop item is null");

        // loading window
        Scene.Lock ("Loading...");

        Store.UncleBill.AskForBuy (shopItem.GetPriceID(), shopItem.consumable, success => {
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
    /// Refreshes the coin display of the current scene's handler; PlayScene instead invalidates the
    /// overlay's coin UI through PlayOverlayHandler.Instance. Other scene names do nothing.
    /// </summary>
    private void SendMessageToScene()
    {
        Debugger.Assert(Scene.CurrentScene() != null, "StoreItem.SendMessageToScene - Scene.CurrentScene is null");

        switch (Scene.CurrentScene().name) {

        case "MainScene":
            Scene.SendMessage<MainSceneHandler>("RefreshCoinUI");
            break;
        case "PackageScene":
            Scene.SendMessage<PackageSceneHandler>("RefreshCoinUI");
            break;
        case "LevelScene":
            Scene.SendMessage<LevelSceneHandler>("RefreshCoinUI");
            break;
        case "QuestScene":
            Scene.SendMessage<QuestSceneHandler>("RefreshCoinUI");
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
    /// Plays the click sound and opens the tip popup.
    /// </summary>
    private void OnClickAdfreeIcon()
    {
        BMSoundHelper.Play("button_common");
        Scene.ShowPopup("TipPopup");
    }
}
