/*
 * Drives the store popup. On entry it returns pooled items, creates unpurchased bundle offers and
 * coin offers under itemRoot, refreshes their data, stacks them vertically and sizes the scroll
 * area. It then expands the list through OnClickMoreOffer and starts a coroutine that checks the
 * weekend sale once a second and redoes the layout when the sale starts or ends. Purchases made
 * from items call back into UpdateStoreItems. The tab toggles show item groups and resize the
 * scroll area, while the rewarded video and the IAP bundle purchase credit the wallet.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Context = PriveLio.Context;
using Store = PriveLio.Store;
using Holoville.HOTween;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StorePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase
{
    [SerializeField]
    private Camera cam;
    [SerializeField]
    private GameObject curtain;

    [SerializeField]
    private tk2dUIScrollableArea scrollArea;
    [SerializeField]
    private Transform itemRoot;
    [SerializeField]
    private GameObject weekendSaleTitle;
    [SerializeField]
    private GameObject weekendSaleTitleBG;
    [SerializeField]
    private GameObject weekendSaleTimeRoot;
    [SerializeField]
    private GameObject weekendSaleTimeTitle;
    [SerializeField]
    private tk2dTextMesh weekendSaleTime;
    [SerializeField]
    private GameObject subTitleRoot;
    [SerializeField]
    private GameObject subTitleRootText;
    [SerializeField]
    private GameObject restoreItem;

    [SerializeField]
    private tk2dUIToggleButton packageTap;
    [SerializeField]
    private tk2dUIToggleButton bundleTap;
    [SerializeField]
    private tk2dTextMesh[] bundleTapTexts;
    [SerializeField]
    private GameObject bundleSaleBadge;

    /// <summary>
    /// Top y where the item stack begins; during the weekend sale it is lowered by 0.95 before the
    /// timer row.
    /// </summary>
    private const float STORE_START_Y = 6.55f;
    private const float WEEKEND_STORE_START_Y = 4.65f;
    /// <summary>
    /// Vertical gap between stacked rows, also added once per item when the scroll length is
    /// estimated.
    /// </summary>
    private const float ITEM_GAP = 0.2f;

    /// <summary>
    /// Whether the sale layout is currently applied; CoUpdateSaleTime compares it with
    /// CommonFunc.IsWeekendSaleOn to detect a change.
    /// </summary>
    private bool isWeekendSaleOn = false;
    
    [SerializeField]
    private GameObject moreOfferButton;
    [SerializeField]
    public GameObject moveCoin;
    [SerializeField]
    public CoinUIControl coinUI;

    [SerializeField]
    public Transform coinUISpriteTr;

    /// <summary>
    /// Shop IDs of the bundle offers, created in this order; bundles already bought are dropped.
    /// </summary>
    private List<string> bundles = new List<string> { "lakemountainfirecoin_bundle1", "harmonybalancelifecoin_bundle2", "forestrainnaturecoin_bundle3" };
    /// <summary>
    /// Coin offer amounts in order: SetupStoreItems takes them from the start, and OnClickMoreOffer
    /// adds the ones after that.
    /// </summary>
    private List<int> coinItems = new List<int> { 10, 200, 700, 1000, 1500, 3000 };
    private List<BundleStoreItem> bundleStoreItems = new List<BundleStoreItem>();
    private List<StoreItem> storeItems = new List<StoreItem>();
    private List<CoinStoreItem> coinStoreItems = new List<CoinStoreItem>();
    public tk2dUIToggleButton coinTap;

    [SerializeField]
    public GameObject coinGetAnimation;

    /// <summary>
    /// Active tab, one of package, bundle or coin; reset to package on each entry.
    /// </summary>
    public string currentTapName = "package";

    /// <summary>
    /// Label colours for the bundle tab, indexed in step with bundleTapTexts, so that array can
    /// hold at most three entries; the sale colours replace these while the weekend sale runs.
    /// </summary>
    Color32[] normalColor = new Color32[] { new Color32(144, 95, 47, 255), new Color32(173, 120, 80, 255), new Color32(176, 137, 88, 255) };
    Color32[] saleColor = new Color32[] { new Color32(233, 127, 17, 255), new Color32(189, 82, 0, 255), new Color32(218, 162, 91, 255) };

    void Start()
    {
        restoreItem.SetActive(false);
    }

    public void DoDataExchange()
    {
    }

    public void OnEnterPopup(object param)
    {
        BMSoundHelper.Play("popup_in");
        this.isWeekendSaleOn = false;
        currentTapName = "package";
        
        coinGetAnimation.SetActive(false);
        // Re-anchors the coin UI before SetCoinUI hides it and refreshes its count.
        coinUI.GetComponent<tk2dCameraAnchor>().ForceUpdateTransform();
        SetCoinUI(false, true);

        coinUI.SetItemChangeAction(false);

        // Finishes any tween with the id coinani, so a coin animation from an earlier visit does
        // not keep running.
        HOTween.Complete("coinani");

        // ClearItemsAndReset leaves coinStoreItems empty, so the setup below runs on every entry.
        ClearItemsAndReset();

        if(coinStoreItems.Count == 0)
        {
            SetupStoreItems();
        }

        UpdateItemData();
        UpdateStoreUI();

        // Shows the sale timer to match isWeekendSaleOn and sizes the scroll area from the items
        // just created.
        SetupStoreList();

        // The scroll content starts back at the top on each entry.
        var localPos = itemRoot.transform.localPosition;
        localPos.y = 0;
        itemRoot.transform.localPosition = localPos;

        // Expands at once, so the remaining coin offers appear without the button being pressed.
        OnClickMoreOffer();

        // Starts polling the weekend sale state once a second.
        StartCoroutine(CoUpdateSaleTime());
    }

    /// <summary>
    /// Returns every pooled bundle and coin item to the pool and empties both lists so they can be
    /// rebuilt; the more-offer button is shown again until setup decides otherwise.
    /// </summary>
    private void ClearItemsAndReset()
    {
        foreach (var it in bundleStoreItems)
            BMPool.Abandon(it.gameObject);

        bundleStoreItems.Clear();

        foreach (var it in coinStoreItems)
            BMPool.Abandon(it.gameObject);

        coinStoreItems.Clear();

        moreOfferButton.SetActive(true);
    }

    /// <summary>
    /// Fills the list to five rows: first each unpurchased bundle, then coin offers in coinItems
    /// order, skipping any that IsPurchasePossible rejects. For example, with two bundles left it
    /// needs three coin rows; if the amount at index 1 cannot be bought, indices 0, 2 and 3 are
    /// used and coinIndex ends at 4.
    /// </summary>
    private void SetupStoreItems()
    {
        foreach (var it in bundles)
        {
            var item = BMPool.GetItem("BundleStoreItem", itemRoot).GetComponent<BundleStoreItem>();
            item.Init(it);

            // Bundles already bought go straight back to the pool and are never listed.
            if(!item.IsPurchased)
            {
                item.onPurchased += UpdateStoreItems;
                item.IsWeekendSaleOn = this.isWeekendSaleOn;
                bundleStoreItems.Add(item);
            }
            else
            {
                BMPool.Abandon(item.gameObject);
            }
        }
        var currentItemCount = bundleStoreItems.Count;
        var coinIndex = 0;

        while(currentItemCount < 5)
        {
            var count = coinItems[coinIndex];
            var item = BMPool.GetItem("CoinStoreItem", itemRoot).GetComponent<CoinStoreItem>();
            item.Init(count);
            item.onPurchased += UpdateStoreItems;

            if (item.IsPurchasePossible)
            {
                currentItemCount ++;
                coinStoreItems.Add(item);
            }
            else
            {
                BMPool.Abandon(item.gameObject);
            }
            coinIndex++;
        }

        // Once every coin amount has been tried there is nothing more to offer, so the button is
        // hidden.
        if(coinIndex == coinItems.Count)
        {
            moreOfferButton.SetActive(false);
        }
    }

    /// <summary>
    /// Re-checks each item against the current state, passes the sale flag to the bundles, and
    /// drops a bundle that has been bought since the last check.
    /// </summary>
    private void UpdateItemData()
    {
        BundleStoreItem purchasedBundle = null;
        
        foreach(var it in bundleStoreItems)
        {
            it.IsWeekendSaleOn = this.isWeekendSaleOn;
            it.UpdateItem();

            if (it.IsPurchased)
                purchasedBundle = it;
        }

        // Unity's object test is false when the reference is null or the object is destroyed. The
        // removal happens after the loop so the list is not changed while it is being enumerated,
        // which means at most one bundle is removed per call.
        if(purchasedBundle)
        {
            bundleStoreItems.Remove(purchasedBundle);
            BMPool.Abandon(purchasedBundle.gameObject);
        }

        foreach(var it in coinStoreItems)
        {
            it.UpdateItem();
        }
    }

    /// <summary>
    /// Stacks bundles and then coin offers downward from STORE_START_Y, with the sale timer row
    /// first while the sale runs. Each row moves down by its size to its centre, then by its size
    /// plus ITEM_GAP to the next top. For example, starting at 6.55 with no sale and a bundle of
    /// size 1, the bundle sits at 5.55 and the next row starts at 4.35.
    /// </summary>
    private void UpdateStoreUI()
    {
        var currentPos = new Vector3(-0.05f, -1.30f, 0);
        float currentY = STORE_START_Y;
        float totalLength = 0;

        if (isWeekendSaleOn)
        {
            currentY -= 0.95f;

            {
                // The timer row's height is the title height plus the time text height; after the
                // row is placed, the stack moves down by half of that plus the gap.
                var timeHeight = CommonFunc.GetTargetY(weekendSaleTimeTitle) + CommonFunc.GetTargetY(weekendSaleTime.gameObject);
                weekendSaleTimeRoot.gameObject.SetActive(true);
                weekendSaleTimeRoot.transform.localPosition = new Vector3(0, currentY, -0.1f);
                currentY -= (timeHeight * 0.5f + ITEM_GAP);
                totalLength += (timeHeight + ITEM_GAP);

                // The sale colours on the bundle tab labels, together with the badge, mark the
                // sale on the tab.
                for(var i = 0; i < bundleTapTexts.Length; ++i)
                {
                    bundleTapTexts[i].color = saleColor[i];
                }

                bundleSaleBadge.SetActive(true);
            }
        }
        else
        {
            weekendSaleTimeRoot.gameObject.SetActive(false);

            for (var i = 0; i < bundleTapTexts.Length; ++i)
            {
                bundleTapTexts[i].color = normalColor[i];
            }

            bundleSaleBadge.SetActive(false);
        }

        foreach (var it in bundleStoreItems)
        {
            
            var size = it.GetBGSize().y;

            currentY -= size;
            it.transform.localPosition = new Vector3(0, currentY, -0.1f);
            currentY -= (size + ITEM_GAP);      //item
            totalLength += size * 2 + ITEM_GAP;
        }

        foreach (var it in coinStoreItems)
        {

            var size = it.GetBGSize().y;

            currentY -= size;
            it.transform.localPosition = new Vector3(0, currentY, -0.1f);
            currentY -= (size + ITEM_GAP);      //item
            totalLength += size * 2 + ITEM_GAP;
        }
    }

    /// <summary>
    /// Handler for item purchases. Data is refreshed first because UpdateItemData can remove a
    /// bought bundle, and the layout must not place it.
    /// </summary>
    void UpdateStoreItems()
    {
        UpdateItemData();
        UpdateStoreUI();
    }

    /// <summary>
    /// Expanded lists get 3 extra units of content, a visible area of 15 and swipe scrolling;
    /// collapsed lists get a visible area of 10 and no swiping.
    /// </summary>
    private void CalculateScrollAreaLength(float length, bool scrollActive = false)
    {
        scrollArea.ContentLength = length + (scrollActive ? 3.0f : 0);
        scrollArea.VisibleAreaLength = (scrollActive ? 15.0f : 10.0f);
        scrollArea.allowSwipeScrolling = scrollActive;
    }

    /// <summary>
    /// Checks the sale once a second and redoes the data and layout whenever its state flips. While
    /// the sale runs it also refreshes the remaining-time text.
    /// </summary>
    IEnumerator CoUpdateSaleTime()
    {
        while(true)
        {
            if (CommonFunc.IsWeekendSaleOn())
            {
                if (!this.isWeekendSaleOn)
                {
                    this.isWeekendSaleOn = true;
                    UpdateItemData();
                    UpdateStoreUI();
                }

                weekendSaleTime.text = CommonFunc.GetWeekendSaleRemainTime();  
            }
            else
            {
                if (this.isWeekendSaleOn)
                {
                    this.isWeekendSaleOn = false;
                    UpdateItemData();
                    UpdateStoreUI();
                    // The coroutine ends only after seeing a running sale end; if no sale has
                    // started, it keeps polling.
                    yield break;
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Finishes any coin tween so it does not outlive the popup.
    /// </summary>
    public void OnLeavePopup()
    {
        BMSoundHelper.Play("popup_out");

        HOTween.Complete("coinani");
    }

    void OnEscape()
    {
        Scene.ClosePopup("StorePopup");
    }

    void OnClickClose()
    {
        BMSoundHelper.Play("button_common");
        Scene.ClosePopup("StorePopup");
    }

    /// <summary>
    /// Notifies the active scene after a store change: PackageScene refreshes its package list,
    /// LevelScene switches its UI through MainSceneHandler, and MainScene or any other scene gets
    /// nothing.
    /// </summary>
    void SendMessageToScene()
    {
        Debugger.Assert(Scene.CurrentScene() != null, "StoreItem.SendMessageToScene - Scene.CurrentScene is null");

        switch (Scene.CurrentScene().name)
        {
            case "MainScene":
                break;
            case "PackageScene":
                Scene.SendMessage<PackageSceneHandler>("UpdatePackageList");
                break;
            case "LevelScene":
                Scene.SendMessage<MainSceneHandler>("SwitchUIWithAd", false);
                break;
        }
    }

    void OnClickRestore()
    {
        BMSoundHelper.Play("button_common");
        CommonFunc.RestorePurchase();
    }

    /// <summary>
    /// Looks up the shop item, locks the scene while the store request runs, and on success grants
    /// each reward to the wallet tagged iap.
    /// </summary>
    void PurchasePackageBundle(string bundleName, Action<bool> callback = null)
    {
        var particularBundle = Context.UncleBill.GetShopItemByID(bundleName);
        Debugger.Assert(particularBundle != null, "PurchasePackage - Shop item is null");

        Scene.Lock("Loading...");
		// The scene is unlocked before anything else in both outcomes, and the callback receives
		// the result either way.
		Store.UncleBill.AskForBuy(particularBundle.GetPriceID(), particularBundle.consumable, (success) =>
        {
            Scene.Unlock();
            if (success)
            {
                foreach (var reward in particularBundle.rewards)
                {
                    Wallet.Gain(reward.itemId, reward.count, "iap");
                    // Saves after each reward instead of once at the end.
                    Wallet.Save();
                }
            }

            if (callback != null)
                callback(success);
        });
    }

    /// <summary>
    /// Switches tabs like a radio group, keyed on the tapped button's name; any other name changes
    /// nothing.
    /// </summary>
    void OnToggleTap(tk2dUIToggleButton tap)
    {
        if (tap.name == "Package")
        {
            packageTap.IsOn = true;
            bundleTap.IsOn = false;
            coinTap.IsOn = false;

            weekendSaleTimeRoot.gameObject.SetActive(false);
            SetupStoreList("package");
        }
        else if (tap.name == "Bundle")
        {
            bundleTap.IsOn = true;
            packageTap.IsOn = false;
            coinTap.IsOn = false;

            // Only the Bundle tab shows the sale timer, and only while the sale is on.
            weekendSaleTimeRoot.gameObject.SetActive(isWeekendSaleOn);
            SetupStoreList("bundle");
        }
        else if (tap.name == "Coin")
        {
            bundleTap.IsOn = false;
            packageTap.IsOn = false;
            coinTap.IsOn = true;

            weekendSaleTimeRoot.gameObject.SetActive(false);
            SetupStoreList("coin");
        }
    }

    /// <summary>
    /// Set once the more-offer list has been opened; RefreshScrollArea passes it on to
    /// CalculateScrollAreaLength.
    /// </summary>
    private bool isExpanded = false;

    private void SetupStoreList()
    {
        weekendSaleTimeRoot.gameObject.SetActive(isWeekendSaleOn);
        RefreshScrollArea();
    }

    /// <summary>
    /// Estimates the content length from each group's first item. For example, 3 coin rows of size
    /// 1 and 2 bundles of size 1.2 give 6 + 4.8 + 0.2 × 5 = 11.8. There must be at least one coin
    /// item; the bundle list may be empty.
    /// </summary>
    private void RefreshScrollArea()
    {
        var totalLength = 0.0f;
        totalLength += coinStoreItems[0].GetBGSize().y * coinStoreItems.Count * 2;
        totalLength += (bundleStoreItems.Count > 0) ? bundleStoreItems[0].GetBGSize().y * bundleStoreItems.Count * 2 : 0;

        CalculateScrollAreaLength(totalLength + ITEM_GAP * (coinStoreItems.Count + bundleStoreItems.Count), isExpanded);
    }

    /// <summary>
    /// Shows bundle items only on the package tab and storeItems only on the bundle tab, then sizes
    /// the scroll area for that group. Coin items are left as they are, and the coin tab gives a
    /// length of zero.
    /// </summary>
    private void SetupStoreList(string tapName)
    {
        currentTapName = tapName;

        foreach(var it in bundleStoreItems)
        {
            if(this.currentTapName == "package")
            {
                it.gameObject.SetActive(true);
            }
            else
            {
                it.gameObject.SetActive(false);
            }
        }

        foreach(var it in storeItems)
        {
            if (this.currentTapName == "bundle")
            {
                it.gameObject.SetActive(true);
            }
            else
            {
                it.gameObject.SetActive(false);
            }
        }
        
        var itemSize = 0.0f;
        var itemCount = 0.0f;

        switch (this.currentTapName)
        {
            case "bundle":
                itemSize = (storeItems.Count > 0) ? storeItems[0].GetBGSize().y : 0;
                itemCount = storeItems.Count;
                break;
            case "package":
                itemSize = (bundleStoreItems.Count > 0) ? bundleStoreItems[0].GetBGSize().y : 0;
                itemCount = bundleStoreItems.Count;
                break;
            default:
                itemSize = 0;
                break;
        }

        // No expanded flag is passed here, so the area goes back to its collapsed, non-swiping
        // form.
        CalculateScrollAreaLength(itemCount * 2 * itemSize + ITEM_GAP * itemCount);
    }

    /// <summary>
    /// Does nothing when no video can be shown.
    /// </summary>
    void GainCoinClick()
    {
		if(Context.AdManager.IsPossibleToShowVideo() == false) {
			return;
		}

		// A video watched to its end grants 10 coins and logs the same 10 for the economy event, so
		// keep both numbers in step.
		Context.AdManager.ShowVideo("videoReward", (success) =>
        {
            // SkipInterstitial runs whether or not the video completed; coins are granted only on
            // success.
            Context.AdManager.SkipInterstitial(30f);
            if (!success) return;
            Wallet.Gain("coin", 10);
            Wallet.Save();

            DWATTHelper.logEvent("economy", "StorePopup", "rewardAds", 10);
        });
	}

    /// <summary>
    /// Adds the coin offers that SetupStoreItems did not reach and switches the list to its
    /// expanded scroll state.
    /// </summary>
    void OnClickMoreOffer()
    {
        isExpanded = true;

        moreOfferButton.SetActive(false);
        scrollArea.allowSwipeScrolling = true;

        int firstIndex = coinStoreItems.Count;

        // The search continues from the number of coin rows already listed, and a first row of
        // type PURCHASE skips one more index. For example, 3 rows with a PURCHASE first row resume
        // at index 4. There must be at least one coin row.
        if(coinStoreItems[0].CoinType == CoinStoreItem.Type.PURCHASE)
        {
            firstIndex = coinStoreItems.Count + 1; 
        }

        for(int i = firstIndex; i < this.coinItems.Count; ++i)
        {
            var count = coinItems[i];
            var item = BMPool.GetItem("CoinStoreItem", itemRoot).GetComponent<CoinStoreItem>();
            item.Init(count);
            item.onPurchased += UpdateStoreItems;

            if (item.IsPurchasePossible)
            {
                coinStoreItems.Add(item);
            }
            else
            {
                BMPool.Abandon(item.gameObject);
            }
        }

        // Redoes the layout with the new rows, then sizes the scroll area using the isExpanded
        // flag set above.
        UpdateStoreItems();
        RefreshScrollArea();
    }

    /// <summary>
    /// Shows or hides the coin UI; when isUpdate is true it also re-reads the coin count.
    /// </summary>
    public void SetCoinUI(bool isActive, bool isUpdate = true)
    {
        coinUI.gameObject.SetActive(isActive);

        if (isUpdate)
            coinUI.InvalidateCoinCount();
    }
}
