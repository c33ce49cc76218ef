/*
 * Pages through how-to-play pages with a tk2dUIScrollPage. Entry resets the view to page 0, and
 * each arrow button moves one page and raises a blocker that OnCompleteSwipe lowers. Every page
 * change reported by the pager updates the arrows, and closing passes no result.
 */
using UnityEngine;

public class HowToPlayPopupHandler : MonoBehaviour, IScrollPage, IScrollLevel, IHandlerBase, IPopupWnd
{
  [SerializeField] Camera cam;
  [SerializeField] GameObject curtain;

  [SerializeField] tk2dUIScrollPage pager;

  [SerializeField] GameObject rightBtn;
  [SerializeField] GameObject leftBtn;

  [SerializeField] GameObject blocker;

  int currentPageIndex;

  #region IHandlerBase 멤버

  public void DoDataExchange()
  {
    // NGUI_GIVE_UP_IMPLEMENTATION
  }

  #endregion

  #region IPopupWnd 멤버

  /// <summary>
  /// The blocker is lowered so input is not left blocked by an earlier swipe.
  /// </summary>
  public void OnEnterPopup(object param)
  {
    BMSoundHelper.Play("popup_in");

    blocker.SetActive(false);

    pager.ChangePage(0, false, 0.5f);

    this.SetPageButton(0);
  }

  public void OnLeavePopup()
  {
    BMSoundHelper.Play("popup_out");
  }

  #endregion

  void OnEscape()
  {
    Scene.ClosePopup("HowToPlayPopup");
  }

  #region IScrollPage 멤버

  public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
  {
    BMSoundHelper.Play("slide");

    currentPageIndex = pageIndex;

    SetPageButton(pageIndex);
  }

  public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
  {
  }

  #endregion

  #region IScrollLevel 멤버

  /// <summary>
  /// Every level item is enabled.
  /// </summary>
  public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
  {
    enable = true;
  }

  #endregion

  /// <summary>
  /// Hides the right arrow on the last page and the left arrow on the first. With 4 pages, page 0
  /// shows only right and page 3 only left; a single page hides both.
  /// </summary>
  void SetPageButton(int pageIndex)
  {
    this.rightBtn.SetActive(pageIndex != pager.PageCount - 1);
    this.leftBtn.SetActive(pageIndex != 0);
  }

  void OnCompleteSwipe()
  {
    this.blocker.SetActive(false);
  }

  void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("HowToPlayPopup");
  }

  void OnClickRight()
  {
    this.pager.GoToNextPage();
    this.blocker.SetActive(true);
  }

  void OnClickLeft()
  {
    this.pager.GoToPrevPage();
    this.blocker.SetActive(true);
  }
}
