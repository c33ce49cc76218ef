/*
 * Shown by ClearPopupHandler the first time a package is fully cleared; it only plays sounds and
 * closes with no result from close, OK or escape.
 */
using UnityEngine;

public class PackageClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  [SerializeField] Camera cam;
  [SerializeField] GameObject curtain;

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

  void OnEscape()
  {
    Scene.ClosePopup("PackageClearPopup");
  }

  void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("PackageClearPopup");
  }

  private void OnClickOK()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("PackageClearPopup");
  }
}
