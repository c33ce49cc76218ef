/*
 * Tells the player how many stars a locked package needs. The int param is written into a text,
 * the text to its right is moved to follow it, and the whole description is shifted to stay
 * centred. Close and escape return false, while OK returns true.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class PackageLockPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  [SerializeField] Camera cam;
  [SerializeField] GameObject curtain;

  [SerializeField] GameObject descRoot;

  [SerializeField] GameObject leftText;
  [SerializeField] GameObject messageRoot;
  [SerializeField] GameObject starImage;
  [SerializeField] tk2dTextMesh messageText;
  [SerializeField] GameObject rightText;

  #region IHandlerBase 멤버

  public void DoDataExchange()
  {
    // NGUI_GIVE_UP_IMPLEMENTATION
  }

  #endregion

  void Start()
  {
  }

  #region IPopupWnd 멤버

  public void OnEnterPopup(object param)
  {
    BMSoundHelper.Play("popup_in");

    // param must be a boxed int, or the cast throws.
    Debugger.Assert(param != null);

    int needAmount = (int)param;

    this.SetTextWithStarCount(needAmount);
  }

  /// <summary>
  /// Commit is called before the renderer bounds are read, so they measure the new text. Example:
  /// message x 1.0, text width 0.3 and right-text half-width 0.5 put the right text at x 1.8. With
  /// the left text at -1.0 the midpoint is 0.4, and descRoot moves to -(0.4 - 0.08) = -0.32.
  /// </summary>
  private void SetTextWithStarCount(int needAmount)
  {
    this.messageText.text = string.Format("{0}", needAmount);
    this.messageText.Commit();

    var textSize = this.messageText.GetComponent<Renderer>().bounds.size.x;
    var rightTextSize = this.rightText.GetComponent<Renderer>().bounds.extents.x;

    // 메시지에 text 사이에 star 이미지를 넣어서 모양을 만든 다음 끝나는 부분에 Right text 를 배치함.
    // Right text의 x 값을 (messageText.x + (messageText의 text 폭) + right text의 1/2) 로 배치하면 text가 이어짐.
    this.rightText.transform.localPosition = new Vector3(this.messageText.transform.localPosition.x 
                                                         + rightTextSize 
                                                         + textSize, 
                                                         0.0f, 
                                                         -1.0f);

    var descRootPos = this.descRoot.transform.localPosition;
    var centerPos = Vector3.Lerp(this.leftText.transform.localPosition, this.rightText.transform.localPosition, 0.5f);

    this.descRoot.transform.localPosition = new Vector3(-(centerPos.x - 0.08f), descRootPos.y, descRootPos.z);
  }

  public void OnLeavePopup()
  {
    BMSoundHelper.Play("popup_out");
  }

  #endregion

  void OnEscape()
  {
    Scene.ClosePopup("PackageLockPopup", false);
  }

  void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("PackageLockPopup", false);
  }

  private void OnClickOK()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("PackageLockPopup", true);
  }
}
