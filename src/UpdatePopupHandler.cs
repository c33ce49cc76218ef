/*
 * Update notice popup that plays the popup sounds on show and hide; close, OK and escape all close
 * it with no result, and only escape skips the button sound.
 */
using UnityEngine;

public class UpdatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	#region Variables (Serialize)

	[SerializeField]
	Camera cam;
	[SerializeField]
	GameObject curtain;	
	#endregion


	#region DoDataExchange

	public void DoDataExchange ()
	{
	}
	#endregion


	#region Interface

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion


	#region Events

	void OnEscape()
	{
		Scene.ClosePopup("UpdatePopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("UpdatePopup");
	}

	void OnClickOK()
	{
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("UpdatePopup");
	}
	#endregion
}
