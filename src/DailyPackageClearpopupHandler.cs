/*
 * Popup opened by the daily clear screen once a whole month's levels are cleared; every close path
 * returns null, and escape skips the click sound.
 */
using UnityEngine;

public class DailyPackageClearpopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;

	public void DoDataExchange() {
	}

 	#region IPopupWnd implementation
	public void OnEnterPopup(object param) {
		BMSoundHelper.Play("popup_in");
	}
	
	public void OnLeavePopup() {
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	void OnEscape() {
		Scene.ClosePopup("DailyPackageClearPopup", null);
	}
	void OnClickClose() {
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("DailyPackageClearPopup", null);
	}
	
	void OnClickOK() {
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("DailyPackageClearPopup", null);
	}
}
