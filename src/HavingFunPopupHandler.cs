/*
 * Asks whether the player is enjoying the game and closes with true only for the positive button;
 * close, negative and escape give false. In ClearPopupHandler, true leads to RatePopup and false
 * to FeedbackPopup.
 */
using UnityEngine;

public class HavingFunPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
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
    Scene.ClosePopup("HavingFunPopup", false);
  }

  void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("HavingFunPopup", false);
  }

  void OnClickPositive()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("HavingFunPopup", true);
  }

  void OnClickNegative()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("HavingFunPopup", false);
  }
}
