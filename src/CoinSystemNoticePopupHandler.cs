/*
 * Shows a coin reward passed in as a boxed int and credits it only in OnLeavePopup, so the coins
 * are paid whichever way the popup is closed.
 */
using UnityEngine;
using PriveLio;

public class CoinSystemNoticePopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	int reward;
	public tk2dTextMesh txtReward;

	public void DoDataExchange() {
	}

	#region IPopupWnd implementation
	public void OnEnterPopup (object param)
	{
		reward = (int)param;
		BMSoundHelper.Play("popup_in");
		txtReward.text = reward.ToString();
	}

	public void OnLeavePopup ()
	{
		BMSoundHelper.Play("popup_out");
		// The gain is saved before the main scene's coin counter is refreshed; the refresh is
		// skipped when the current scene has no MainSceneHandler.
		Wallet.Gain("coin", reward);
		Wallet.Save();
		MainSceneHandler sceneHandler = Scene.CurrentScene().GetComponent<MainSceneHandler>();
		if (sceneHandler != null) {
			sceneHandler.RefreshCoinUI();
		}
		DWATTHelper.logEvent("economy", "MainScene", "default", reward);
	}

	void Start(){}

	void Update() {
	}
	#endregion

	void OnEscape() {
		Scene.ClosePopup("CoinSystemNoticePopup");
	}
	void OnClickClose() {
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("CoinSystemNoticePopup");
	}
}
