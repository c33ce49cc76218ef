/*
 * Drives one row of a store list, which shows either a content package or the ad-free purchase.
 * Init picks the mode, and SetItemState lays out the row: it reads ownership from Wallet and shows
 * either "Purchased" or a price. A click starts a purchase through CommonFunc. On success the row
 * refreshes packages, redraws itself, notifies the current scene by name and invokes onPurchased.
 * The static premiumCount numbers PACK rows in the order they are laid out, across all instances.
 */
using UnityEngine;

using PriveLio;
using PriveLio.Store;

public class StoreItem : BMRecycler {
	public enum Type {
		PACK,
		ADFREE
	};
	/// <summary>
	/// Invoked only after a successful package purchase or ad removal started from this row.
	/// </summary>
	public System.Action onPurchased;
	
	/// <summary>
	/// Shared by all rows: each PACK layout takes the next number, so it must be set back to 0
	/// before a list is redrawn. For example, three rows drawn from 0 show Premium #1 to #3, and
	/// redrawing one without a reset shows #4.
	/// </summary>
	public static int premiumCount = 0;
	
	[SerializeField] tk2dSlicedSprite bg;
	
	[SerializeField] GameObject itemImageRoot;
	[SerializeField] tk2dSprite itemImage;
	
	[SerializeField] GameObject packageTextRoot;
	[SerializeField] tk2dTextMesh titleText;
    [SerializeField] tk2dTextMesh packageText;
	
    [SerializeField] GameObject adFreeTextRoot;

	[SerializeField] GameObject buttonMask;
	[SerializeField] tk2dTextMesh buttonText;
	[SerializeField] BoxCollider buttonCollider;
	
	[SerializeField] GameObject exclamationMark;
	[SerializeField] BoxCollider exclamationMarkCollider;
	
	Type type;
	Data.Package pack;

	/// <summary>
	/// Text colors for packageText, picked by GetPackColor from the package's display name.
	/// </summary>
	Color32 LAKE_COLOR		= new Color32(30, 63, 121, 255);
	Color32 MOUNTAIN_COLOR	= new Color32(17, 83, 34, 255);
	Color32 FIRE_COLOR 		= new Color32(156, 34, 23, 255);
	Color32 HARMONY_COLOR 	= new Color32(124, 67, 168, 255);
	Color32 BALANCE_COLOR 	= new Color32(211, 70, 127, 255);
	Color32 LIFE_COLOR 		= new Color32(40, 149, 112, 255);
	Color32 FOREST_COLOR 	= new Color32(255, 169, 15, 255);
	Color32 RAIN_COLOR 		= new Color32(111, 130, 255, 255);
	Color32 NATURE_COLOR 	= new Color32(255, 123, 91, 255);
	
	public void Init(Data.Package _pack)
	{
		pack = _pack;
		type = Type.PACK;
		SetItemState();
	}
	
	/// <summary>
	/// Only ADFREE is acted on; any other value leaves type and the layout unchanged.
	/// </summary>
	public void Init(Type _type)
	{
		if(_type == StoreItem.Type.ADFREE) {
			type = _type;
			SetItemState();
		}
		else
			PriveLio.Diagnostics.Debugger.Assert( true, "StoreItem.Init - type string is wrong");
	}
	
	/// <summary>
	/// For a PACK row this also takes another premiumCount number.
	/// </summary>
	public void UpdateItem() {
		SetItemState();
	}
	
	void SetItemState()
	{
		bool isPurchased = false;
		
		if(type == Type.ADFREE)
		{
			// The row counts as owned when the wallet holds at least one "adfree" item.
			isPurchased = (0 < Wallet.GetItemCount("adfree"));
			
			itemImageRoot.transform.localPosition = new Vector3( -2.86f, 0.0f, -0.1f);
			itemImage.SetSprite("image_ad_free_store");
			
			packageTextRoot.SetActive(false);
			
			adFreeTextRoot.SetActive(true);
			exclamationMark.SetActive(true);
			exclamationMarkCollider.enabled = true;
		}
		else if(type == Type.PACK)
		{
			PriveLio.Diagnostics.Debugger.Assert( pack != null, "StoreItem.SetItemState - package is null");
			// The display name "LAKE" gives the wallet key "lake_package" and, below, the sprite
			// "image_box_lake".
			isPurchased = (0 < Wallet.GetItemCount(pack.display.ToLower()+"_package"));
			
			itemImageRoot.transform.localPosition = new Vector3( -2.86f, 0.12f, -0.1f);
			itemImage.SetSprite("image_box_"+pack.display.ToLower());
			
			packageTextRoot.SetActive(true);
			
			adFreeTextRoot.SetActive(false);
			exclamationMark.SetActive(false);
			exclamationMarkCollider.enabled = false;
			
			// Post-increment: with premiumCount at 0, index is 0 and the title reads "Premium #1",
			// and the counter is left at 1.
			int index = premiumCount++;
			titleText.text = "Premium #"+(index+1);
			packageText.text = pack.display;			
			packageText.color = GetPackColor(pack.display);
		}
		
		if(isPurchased) {
			buttonMask.SetActive(true);
	
			buttonText.scale = new Vector3(0.23f, 0.23f, 1.0f);
            buttonText.transform.localPosition = new Vector3(-0.1f, 0f, -0.1f);
			buttonText.text = "Purchased";
		}
		else {
			buttonMask.SetActive(false);
			
			buttonText.scale = new Vector3(0.31f, 0.31f, 1.0f);
            buttonText.transform.localPosition = new Vector3(-0.15f, -0.05f, -0.1f);
			buttonText.text = "$1.99";
		}
		
		// ADFREE rows keep their collider whether bought or not; only PACK rows stop taking clicks
		// once owned.
		if(type != Type.ADFREE)
			buttonCollider.enabled = !isPurchased;
	}
	
	/// <summary>
	/// Case-sensitive match on upper-case display names; any other name falls back to white.
	/// </summary>
	Color32 GetPackColor(string display)
	{
		Color32 color = Color.white;
		
		switch(display)
        {
            case "LAKE":
				color = LAKE_COLOR;
				break;
			case "MOUNTAIN":
				color = MOUNTAIN_COLOR;
				break;
			case "FIRE":
				color = FIRE_COLOR;
				break;
			case "HARMONY":
				color = HARMONY_COLOR;
				break;
			case "BALANCE":
				color = BALANCE_COLOR;
				break;
			case "LIFE":
				color = LIFE_COLOR;
				break;
			case "FOREST":
				color = FOREST_COLOR;
				break;
			case "RAIN":
				color = RAIN_COLOR;
				break;
			case "NATURE":
				color = NATURE_COLOR;				
				break;
		}
		
		return color;
	}
	
	/// <summary>
	/// Returns the half-size of bg's world-space renderer bounds; converting to Vector2 drops z.
	/// </summary>
	public Vector2 GetBGSize() {
		return bg.GetComponent<MeshRenderer>().bounds.extents;
	}
	
	void OnClickItem()
	{
		BMSoundHelper.Play("button_common");
		switch(type)
        {
            case Type.PACK:

                // The package is passed as its index in the shared package data, found by
                // comparing lower-cased display names; FindIndex gives -1 when nothing matches.
                string packID = pack.display.ToLower();
                CommonFunc.PurchasePackage( System.Array.FindIndex(DataContainer<Data.Root>.Data.packages, p => p.display.ToLower() == packID), (success) =>
				{
					if(success) {
						Director.SetupPackages();
						
						// Reset so the redraw of this row starts numbering again from 1.
						premiumCount = 0;
						UpdateItem();
						SendMessageToScene();

						if(onPurchased != null) {
							onPurchased();
						}
					}
				});
            break;
            
			case Type.ADFREE:
				
				// When UncleBill.IsRich is true, only the tip popup is shown and no removal
				// purchase starts.
				if(UncleBill.IsRich)
				{
					Scene.ShowPopup("TipPopup");				
				}
				else
				{
					CommonFunc.RemoveAd((success) =>
					{
						if(success) {
							UpdateItem();
							SendMessageToScene();
							
							Scene.ShowPopup("TipPopup");

							if(onPurchased != null) {
								onPurchased();
							}
						}
					});
				}
				
            break;
		}
	}
	
	/// <summary>
	/// Refreshes the current scene by name: PackageScene reloads its list, LevelScene gets
	/// SwitchUIWithAd with false, and MainScene or any other scene gets nothing.
	/// </summary>
	void SendMessageToScene() {
        PriveLio.Diagnostics.Debugger.Assert(Scene.CurrentScene() != null, "StoreItem.SendMessageToScene - Scene.CurrentScene is null");
		switch(Scene.CurrentScene().name) {
			case "MainScene":
			break;
			case "PackageScene":
				Scene.SendMessage<PackageSceneHandler>("UpdatePackageList");
			break;
			case "LevelScene":
				Scene.SendMessage<LevelSceneHandler>("SwitchUIWithAd", false);
			break;
		}
	}
	
	void OnClickAdfreeIcon() {
		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("TipPopup");
	}
	
}
