/*
 * Asks a yes/no question and closes with true only for Yes; No, close and escape give false.
 */
using UnityEngine;

public class NewBoardPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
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
  /// Escape gives false without the button sound.
  /// </summary>
  void OnEscape()
  {
    Scene.ClosePopup("NewBoardPopup", false);
  }

  void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("NewBoardPopup", false);
  }

  void OnClickNo()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("NewBoardPopup", false);
  }

  void OnClickYes()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("NewBoardPopup", true);
  }
}
