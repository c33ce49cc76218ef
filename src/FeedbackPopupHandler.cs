/*
 * Asks about sending feedback and closes with true only for the positive button; close, negative
 * and escape give false. ClearPopupHandler casts this result to bool and sends feedback on true.
 */
using UnityEngine;

public class FeedbackPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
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
    Scene.ClosePopup("FeedbackPopup", false);
  }

  void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("FeedbackPopup", false);
  }

  void OnClickPositive()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("FeedbackPopup", true);
  }

  void OnClickNegative()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("FeedbackPopup", false);
  }
}
