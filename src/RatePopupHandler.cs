/*
 * Rating popup that plays the popup sounds on show and hide and closes itself with a bool result:
 * true only from the positive button, and false from close, negative or escape.
 */
using UnityEngine;

public class RatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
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

	/// <summary>
	/// Escape closes the popup without the button sound.
	/// </summary>
	void OnEscape()
	{
		Scene.ClosePopup("RatePopup", false);
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("RatePopup", false);
	}

	void OnClickPositive()
	{
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("RatePopup", true);
	}

	void OnClickNegative()
	{
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("RatePopup", false);
	}
	#endregion
}
