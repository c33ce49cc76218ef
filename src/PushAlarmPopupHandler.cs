/*
 * Handles a pushed reward message: entering the popup picks a picture for the message's item and
 * grants the rewards at once, so the Get button only closes it.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Context;
using PriveLio.Store;
using PriveLio.Diagnostics;

public class PushAlarmPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	[SerializeField] tk2dSprite rewardImage;
	ControlCenter.Msg msg;

	public void DoDataExchange() {
	}

	#region IPopupWnd implementation
	public void OnEnterPopup (object param)
	{
		Debugger.Assert(param != null, "PushAlarmPopup.OnEnterPopup :: param is null.");
		msg = (ControlCenter.Msg)param;
		SetImage(msg);
		ReceiveMessage();
	}

	public void OnLeavePopup ()
	{}
	#endregion

	void SetImage(ControlCenter.Msg message) {
		var itemId = message.item;
		if(itemId.Equals("adfree")){
			rewardImage.SetSprite("image_ad_free_store");
		}
		else {
			rewardImage.SetSprite("image_box_fire");
		}
	}

	/// <summary>
	/// Each reward of the shop item matching the message's item is added to the wallet under
	/// "event", the message is consumed and the wallet saved; ads stop when the store reports the
	/// player as rich.
	/// </summary>
	void ReceiveMessage() {
		var info = PriveLio.Context.UncleBill.GetShopItemByID(msg.item);
		Debug.Log("--------------------   msg item : " + msg.item);
		Debugger.Assert(info != null, "MainSceneHandler.OnReceiveMessage - Shop item is null");
		foreach(var p in info.rewards) {
			Wallet.Gain(p.itemId, p.count, "event");
		}
		ControlCenter.UseMessage(msg);
		Wallet.Save();

		if(PriveLio.Store.UncleBill.IsRich) {
			AdManager.Stop();
		}
	}

	void OnClickGet() {
		Scene.ClosePopup("PushAlarmPopup");
	}
}
