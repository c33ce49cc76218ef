/*
 * Confirms quitting: only the Quit button closes with true, while close, play-on and escape all
 * close with false.
 */
using UnityEngine;

public class ExitPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  [SerializeField] private Camera cam;
  [SerializeField] private GameObject curtain;

  #region IHandlerBase 멤버

  public void DoDataExchange()
  {
    // NGUI_GIVE_UP_IMPLEMENTATION
  }

  #endregion

  #region IPopupWnd 멤버

  public void OnEnterPopup(object param)
  {
    BMSoundHelper.Play("popup_in");
  }

  public void OnLeavePopup()
  {
    BMSoundHelper.Play("popup_out");
  }

  #endregion

  /// <summary>
  /// Escape gives the cancelling result without the button sound.
  /// </summary>
  void OnEscape()
  {
    Scene.ClosePopup("ExitPopup", false);
  }

  void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("ExitPopup", false);
  }

  void OnClickQuit()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("ExitPopup", true);
  }

  void OnClickPlayOn()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("ExitPopup", false);
  }
}
