/*
 * Static helpers shared across scenes: banner layout measurements, HOTween show and hide
 * animations for sprites and transforms, date math for monthly daily packs and the weekend sale,
 * and in-app purchase flows. Each purchase flow locks the scene with a loading message, unlocks it
 * in the store callback, then turns off the banner and grants the shop item's rewards to the
 * Wallet, saving after each one. CurrentBoardSize is shared static state with -1 meaning unset.
 */
using System;
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using PriveLio.Store;
using Context = PriveLio.Context;
using Alpha.CameraExtention;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class CommonFunc {
	private static Camera bannerCam = null;
	private static int currentBoardSize = -1;
	private static float bannerGap = -1f;
	
	public static int CurrentBoardSize {
		get {
			// Reading before any assignment trips the assert, since -1 marks "not set yet".
			Debugger.Assert(currentBoardSize != -1);
			return currentBoardSize;	
		}
		set {
			currentBoardSize = value;	
		}
	}
	
	/// <summary>
	/// Returns the vertical distance between the current scene's origin and the bottom of the
	/// visible area raised by the banner height, less 10, as an absolute value.
	/// </summary>
	public static float GetBannerGap (Camera cam)
	{
		Debugger.Assert(cam != null);
		Debugger.Assert(Scene.CurrentScene() != null);
		
		if(bannerCam == null || bannerCam != cam)
		{
			float height = 0f;
			float heightInWorld = 0f;
			float offset = -10f;
			if(BannerAnchor.BannerActive)
			{
				height = AdManagerV3.GetBannerHeightInPixel();
				heightInWorld = BMTool.ConvertPixelToWorldLength(cam, height);				
			}
			
			tk2dCamera tk2dCam = cam.GetComponent<tk2dCamera>();
			if(tk2dCam.InheritConfig != null) {
				tk2dCam = tk2dCam.InheritConfig;
			}
			
			Rect rt = tk2dCam.ScreenExtents;
			Vector3 cameraPos = cam.transform.position;
			// With a bottom-left origin, rt.y is the bottom edge; otherwise the camera sits at the
			// centre and half the extents height is subtracted. The banner height is then added,
			// so the reference line sits on top of the banner.
			if(tk2dCam.CameraSettings.orthographicOrigin == tk2dCameraSettings.OrthographicOrigin.BottomLeft)
				cameraPos.y = cameraPos.y + rt.y + heightInWorld;
			else
				cameraPos.y = cameraPos.y - (rt.height * 0.5f) + (heightInWorld);
			// Scene at y 0, camera at y 0, centre origin, extents 20 tall, no banner: the
			// reference is -10, the distance is 10, and the gap is |-10 + 10| = 0.
			bannerGap = Mathf.Abs(offset + Mathf.Abs(Scene.CurrentScene().transform.position.y - cameraPos.y));
		} 
		else {}
		
		return bannerGap;
	}
	
	public static float BannerHeightInWorld (tk2dCamera tk2dCam)
	{
		return BannerHeightInWorld(tk2dCam.ScreenCamera);
	}
	
	/// <summary>
	/// Returns 0 while the banner is inactive; otherwise the banner's pixel height converted to
	/// world length for this camera.
	/// </summary>
	public static float BannerHeightInWorld (Camera cam)
	{	
		float height = 0f;		
		float heightInWorld = 0f;
		if(BannerAnchor.BannerActive)
		{
			height = AdManagerV3.GetBannerHeightInPixel();
			heightInWorld = BMTool.ConvertPixelToWorldLength(cam, height);
		}
		return heightInWorld;
	}
	
	public static Tweener FadeInBackground (tk2dSlicedSprite bg, float duration, float toAlpha = 1f)
	{
		Debugger.Assert(bg != null);
		
		// Alpha is reset to 0 first so the fade always starts fully transparent, and the target
		// keeps the sprite's own RGB.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 0f);
		return HOTween.To(bg, duration, new TweenParms().Prop("color", new Color(bg.color.r, bg.color.g, bg.color.b, toAlpha)));
	}
	public static Tweener FadeOutBackground (tk2dSlicedSprite bg, float duration, float toAlpha = 0f)
	{
		Debugger.Assert(bg != null);
		
		// Starts from full opacity whatever the current alpha is.
		bg.color = new Color(bg.color.r, bg.color.g, bg.color.b, 1f);
		return HOTween.To(bg, duration, new TweenParms().Prop("color", new Color(bg.color.r, bg.color.g, bg.color.b, toAlpha)));
	}
	
	public static Tweener CloseInAnimation (Transform target, float duration, float scaleValue = 1f)
	{
		Debugger.Assert(target != null);
		
		// Scale is zeroed before activation so the object never shows at full size for a frame.
		target.localScale = Vector3.zero;
		target.gameObject.SetActive(true);
		
		Vector3 targetScale = new Vector3(scaleValue, scaleValue, 1f);
		return HOTween.To(target, duration, new TweenParms().Prop("localScale", targetScale));
	}
	
	public static Tweener CloseOutAnimation (Transform target, float duration)
	{
		Debugger.Assert(target != null);
		
		TweenParms tweenParms = new TweenParms();
		// Restoring unit scale after hiding means a later plain SetActive(true) shows the object
		// at normal size.
		tweenParms.OnComplete(delegate {
			target.gameObject.SetActive(false);
			target.localScale = Vector3.one;
		});
		tweenParms.Prop("localScale", Vector3.zero);
		return HOTween.To(target, duration, tweenParms);
	}
	
	public static Tweener BounceAnimation (Transform target, float duration, float scaleValue)
	{
		Debugger.Assert(target != null);
		Vector3 targetScale = new Vector3(scaleValue, scaleValue, 1f);
		if(!target.gameObject.activeSelf) {
			target.gameObject.SetActive(true);
		}
		
		// Starts at 80% of the target scale and springs to it with an elastic ease.
		target.localScale = new Vector3(scaleValue * 0.8f, scaleValue * 0.8f, 1f);
		
		TweenParms tweenParms = new TweenParms();
		tweenParms.Prop("localScale", targetScale);
		tweenParms.Ease(EaseType.EaseOutElastic, 1.5f);
		return HOTween.To(target, duration, tweenParms);
	}
	
	public static string FloatToTimeFormat (float time)
	{
		// The cast applies to time before the division. 125.7 gives 125, then "02:05". Past 99
		// minutes the minutes field grows, and negative input carries a minus sign.
		int min = (int)time / 60;
		int sec = (int)time % 60;
		return string.Format("{0:00}:{1:00}", min, sec);
	}

	/// <summary>
	/// Every daily and date helper below reads the local date through this property.
	/// </summary>
	public static DateTime Today { get { return DateTime.Today; } }

	/// <summary>
	/// Daily packs are the month pages of the current year, January to December: page = month - 1.
	/// </summary>
	public static int GetCurrentDailyMonth ()
	{
		return Today.Month - 1;
	}

	public static DateTime GetDailyMonth (int pageIndex)
	{
		// Page 0 is January 1 of this year. A page outside 0 to 11 makes the DateTime constructor
		// throw.
		return new DateTime(Today.Year, pageIndex + 1, 1);
	}

	public static int GetDailyIndexByDate (DateTime day)
	{
		// The year is ignored, so a March date from any year maps to page 2.
		return day.Month - 1;
	}

	public static int GetDaysInDailyMonth (int pageIndex)
	{
		return DateTime.DaysInMonth(Today.Year, pageIndex + 1);
	}

	/// <summary>
	/// Height of the object's drawn bounds in world units; 0 when it draws nothing.
	/// </summary>
	public static float GetTargetY (GameObject target)
	{
		Renderer renderer = target.GetComponent<Renderer>();
		return renderer != null ? renderer.bounds.size.y : 0f;
	}

	/// <summary>
	/// The weekend sale runs all Saturday and Sunday, local time.
	/// </summary>
	public static bool IsWeekendSaleOn ()
	{
		DayOfWeek day = DateTime.Now.DayOfWeek;
		return day == DayOfWeek.Saturday || day == DayOfWeek.Sunday;
	}

	/// <summary>
	/// Time left until Monday 00:00 as "hh:mm:ss"; hours run past 24, e.g. "47:59:59" just after
	/// Saturday begins.
	/// </summary>
	public static string GetWeekendSaleRemainTime ()
	{
		DateTime now = DateTime.Now;
		// (8 - DayOfWeek) % 7 counts the days to the next Monday from the weekend. Sunday gives 1,
		// which is tonight's midnight, and Saturday gives 2.
		TimeSpan remain = now.Date.AddDays((8 - (int)now.DayOfWeek) % 7) - now;
		// TotalHours is cast so hours keep counting past 24, while minutes and seconds are the
		// component values.
		return string.Format("{0:00}:{1:00}:{2:00}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);
	}
	
	public static void RestorePurchase ()
	{
		Scene.Lock("Loading...");
		UncleBill.RestoreAllPurchases(delegate(string[] items) {
			Scene.Unlock();
			// The restored item list is handled only when it is non-null; SetupPackages runs in
			// every case.
			if(null != items) {
				Context.AdManager.Stop();
				BannerAnchor.BannerActive = false;
				
				foreach(string itemId in items) {
					ShopItem shopItem = Context.UncleBill.GetShopItemByID(itemId);
					// IDs the shop doesn't know and consumable items are skipped, so only
					// permanent purchases are granted again.
					if(null == shopItem || shopItem.consumable) {
						continue;
					}
					
					foreach(ShopItem.Package pack in shopItem.rewards) {
						Wallet.Gain(pack.itemId, pack.count, "restore");
						Wallet.Save();
					}
				}
			}
			Director.SetupPackages();
		});
	}
	
	public static void RemoveAd (Action<bool> callback=null)
	{
		// The ad-removal purchase is looked up by the fixed ID "adfree".
		ShopItem shopItem = Context.UncleBill.GetShopItemByID("adfree");
		Debugger.Assert(shopItem != null);
		
		Scene.Lock("Loading...");
		UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, delegate(bool success) {
			Scene.Unlock();
			if(success) {
				if(BannerAnchor.BannerActive) {
					BannerAnchor.BannerActive = false;
					Context.AdManager.Stop();
				}
				
				foreach(ShopItem.Package pack in shopItem.rewards) {
					Wallet.Gain (pack.itemId, pack.count, "iap");
					Wallet.Save();
				}
			}
			
			// The callback receives the store result whether or not the purchase succeeded.
			if(null != callback) callback(success);
		});
	}
	
	public static void PurchasePackage (int packNum, Action<bool> callback=null)
	{
		// The shop ID is built from the package's display name. "Gold" becomes "gold_package".
		// packNum must be a valid index into the packages array.
		string packageType = DataContainer<Data.Root>.Data.packages[packNum].display.ToLower();
		string packageItemId = packageType + "_package";
		ShopItem shopItem = Context.UncleBill.GetShopItemByID(packageItemId);
		Debugger.Assert(shopItem != null);
		
		Scene.Lock("Loading...");
		UncleBill.AskForBuy(shopItem.GetPriceID(), shopItem.consumable, delegate(bool success) {
			Scene.Unlock();
			if(success) {
				if(BannerAnchor.BannerActive) {
					BannerAnchor.BannerActive = false;
					Context.AdManager.Stop();
				}
				
				foreach(ShopItem.Package pack in shopItem.rewards) {
					Wallet.Gain (pack.itemId, pack.count, "iap");
					Wallet.Save();
				}
			}
			
			if(null != callback) callback(success);
		});
	}
	
	public static void ShowIndicator() {
		// The Android activity indicator style is set on every call before the indicator starts.
		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Large);
		Handheld.StartActivityIndicator ();
	}
	
	public static void HideIndicator() {
		Handheld.StopActivityIndicator ();
	}
}
