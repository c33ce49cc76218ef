/*
 * Help popup for daily mode; escape, close and OK all close it with a null result, and only the
 * two buttons play the click sound.
 */
using UnityEngine;

public class DailyHelpPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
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
		Scene.ClosePopup("DailyHelpPopup", null);
	}
	void OnClickClose() {
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("DailyHelpPopup", null);
	}
	
	void OnClickOK() {
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("DailyHelpPopup", null);
	}
}
