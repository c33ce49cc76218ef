/*
 * Shows a failed attempt's elapsed time, the level's best time read from the shared package data,
 * and its milestone, then closes with Close or Replay.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class FailPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  [SerializeField] private Camera cam;
  [SerializeField] private GameObject curtain;
  [SerializeField] private tk2dTextMesh clearTimeText;
  [SerializeField] private tk2dTextMesh bestTimeText;
  [SerializeField] private tk2dTextMesh mileStoneText;
  [SerializeField] private ParticleSystem enterEffect;

  private float clearTime;
  private float bestTime;

  #region IHandlerBase 멤버

  public void DoDataExchange()
  {
    // NGUI_GIVE_UP_IMPLEMENTATION
  }

  #endregion

  #region IPopupWnd 멤버

  /// <summary>
  /// Takes the same object[4] layout as the clear popup but reads only the time and the Level; the
  /// other two entries are ignored, and nothing is saved here.
  /// </summary>
  public void OnEnterPopup(object param)
  {
    BMSoundHelper.StopBGM();
    BMSoundHelper.Play("popup_in");
    BMSoundHelper.Play("popup_fail");

    enterEffect.Play();

    if(param != null && param is object[])
    {
      object[] comb = (object[])param;
      Debugger.Assert(comb.Length == 4);

      this.clearTime = (float)comb[0];

      Level level = (Level)comb[1];
      Data.Level levelData = DataContainer<Data.Root>.Data.packages[level.PackNumber].levels[level.LevelNumber];

      this.bestTime = levelData.record.bestTime;

      this.clearTimeText.text = CommonFunc.FloatToTimeFormat(this.clearTime);

      // The best time is shown only once the level has been cleared at least once; otherwise "--"
      // replaces the stored value.
      if(levelData.record.clearCount > 0)
        this.bestTimeText.text = CommonFunc.FloatToTimeFormat(this.bestTime);
      else
        this.bestTimeText.text = "--";

      this.mileStoneText.text = "No Items\n& In " + CommonFunc.FloatToTimeFormat(level.TimeMileStone);
    }
  }

  public void OnLeavePopup()
  {
    BMSoundHelper.Play("popup_out");
  }

  #endregion

  void OnEscape()
  {
    Scene.ClosePopup("FailPopup", "Close");
  }

  void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("FailPopup", "Close");
  }

  void OnClickReplay()
  {
    BMSoundHelper.Play("button_common");

    Scene.ClosePopup("FailPopup", "Replay");
  }
}
