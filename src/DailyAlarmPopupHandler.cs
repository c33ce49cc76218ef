/*
 * Daily reminder popup that plays a shine effect while open; only the OK button closes it with
 * true, while escape and the close button pass false.
 */
using UnityEngine;

public class DailyAlarmPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	
	[SerializeField] ParticleSystem shineEffect;

	public void DoDataExchange() {
	}

	#region IPopupWnd implementation
	public void OnEnterPopup (object param) {
		BMSoundHelper.Play("popup_in");
		shineEffect.Play();
	}

	public void OnLeavePopup () {
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	void OnEscape() {
		OnBeforeClosePopup();
		Scene.ClosePopup("DailyAlarmPopup", false);
	}
	void OnClickClose() {
		BMSoundHelper.Play("button_common");
		OnBeforeClosePopup();
		Scene.ClosePopup("DailyAlarmPopup", false);
	}
	
	void OnClickOK() {
		BMSoundHelper.Play("button_common");
		OnBeforeClosePopup();
		Scene.ClosePopup("DailyAlarmPopup", true);
	}

	/// <summary>
	/// Clears the live particles as well as stopping emission, so none stay on screen after the
	/// popup closes.
	/// </summary>
	void OnBeforeClosePopup() {
		shineEffect.Clear();
		shineEffect.Stop();
	}
}
