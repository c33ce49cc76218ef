/*
 * Offers continue choices. On entry it shows the button set with a video-ad option when AdManager
 * reports that a video can be shown, and the set without it otherwise, then plays the shine
 * effect. Each exit path stops the shine and closes with GiveUp, ShowAd or Free; escape counts as
 * GiveUp.
 */
using UnityEngine;

public class ContinuePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  [SerializeField] private Camera cam;
  [SerializeField] private GameObject curtain;

  [SerializeField] private GameObject buttonsWithAd;
  [SerializeField] private GameObject buttonsWithNoAd;

  [SerializeField] private ParticleSystem shineEffect;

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
    BMSoundHelper.Play("popup_continue");

    if(PriveLio.Context.AdManager.IsPossibleToShowVideo())
    {
      this.buttonsWithAd.SetActive(true);
      this.buttonsWithNoAd.SetActive(false);
    }
    else
    {
      this.buttonsWithAd.SetActive(false);
      this.buttonsWithNoAd.SetActive(true);
    }

    shineEffect.Play();
  }

  public void OnLeavePopup()
  {
    BMSoundHelper.Play("popup_out");
  }

  #endregion

  void OnEscape()
  {
    this.OnBeforeClose();

    Scene.ClosePopup("ContinuePopup", "GiveUp");
  }

  void OnClickGiveUp()
  {
    BMSoundHelper.Play("button_common");

    this.OnBeforeClose();

    Scene.ClosePopup("ContinuePopup", "GiveUp");
  }

  void OnClickShowAd()
  {
    BMSoundHelper.Play("button_common");

    this.OnBeforeClose();

    Scene.ClosePopup("ContinuePopup", "ShowAd");
  }

  void OnClickFree()
  {
    BMSoundHelper.Play("button_common");

    this.OnBeforeClose();

    Scene.ClosePopup("ContinuePopup", "Free");
  }

  /// <summary>
  /// Clear runs before Stop so no shine particles linger after closing.
  /// </summary>
  void OnBeforeClose()
  {
    this.shineEffect.Clear();
    this.shineEffect.Stop();
  }
}
