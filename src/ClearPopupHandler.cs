/*
 * Shows the level-clear result. On entry it writes the clear into the shared DataContainer save
 * data: last level, next-level unlock, best time, stars and clear count. It also fills the time
 * texts, picks Next or Exit, and starts a coroutine chain of star, firework and badge effects. It
 * then shows PackageClearPopup for a newly finished package or, when the rating rules allow,
 * HavingFunPopup, whose answer leads on to RatePopup or FeedbackPopup. Every close path first runs
 * OnBeforeClosePopup to stop the effects and the firework sound loop, then closes with a result
 * string for the caller.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using PriveLio.Context;
using Data;

public class ClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
  [SerializeField] private Camera cam;
  [SerializeField] private GameObject curtain;
  [SerializeField] private tk2dTextMesh clearTimeText;
  [SerializeField] private tk2dTextMesh bestTimeText;
  [SerializeField] private tk2dTextMesh mileStoneText;
  [SerializeField] private GameObject fireWork;
  [SerializeField] private Animator starAnimator;
  [SerializeField] private ParticleSystem[] starAppears;
  [SerializeField] private ParticleSystem starEffect;
  [SerializeField] private ParticleSystem starEffectFlare;
  [SerializeField] private ParticleSystem starEffectShine;
  [SerializeField] private ParticleSystem star3Effect;
  [SerializeField] private ParticleSystem star2Effect;
  [SerializeField] private ParticleSystem star1Effect;
  [SerializeField] private tk2dSprite bestBadge;
  [SerializeField] private ParticleSystem badgeParticle;
  [SerializeField] private ParticleSystem badgeParticle2;

  [SerializeField] private GameObject closeBtn;
  [SerializeField] private GameObject nextBtn;
  [SerializeField] private GameObject exitBtn;
  [SerializeField] private GameObject replayBtn;

  /// <summary>
  /// Hint and shuffle counts are passed in by the caller and are read only when the clear analytics
  /// string is built.
  /// </summary>
  private int hintUsedCount;
  private int shuffleUsedCount;

  private float clearTime;
  private float bestTime;

  private Level currentLevel;
  /// <summary>
  /// Only SendLevelClearData reads this field; the star count used for effects and records comes
  /// from the level's BrightStarCount instead.
  /// </summary>
  private int starCount = 1;

  /// <summary>
  /// Raised after a clear with DataContainer's TotalStarCount so listeners can refresh their total;
  /// onRated fires only when the player accepts RatePopup.
  /// </summary>
  public static event System.Action<int> onChangeTotalStarCount;
  public static event System.Action onRated;

  #region IHandlerBase 멤버

  public void DoDataExchange()
  {
    // NGUI_GIVE_UP_IMPLEMENTATION
  }

  #endregion

  #region IPopupWnd 멤버

  /// <summary>
  /// Expects param as object[4]: clear time (float), Level, hint count (int) and shuffle count
  /// (int). The casts throw if the types differ. Each record change is saved with its own
  /// SaveContext call as soon as it is made.
  /// </summary>
  public void OnEnterPopup(object param)
  {
    BMSoundHelper.StopBGM();
    BMSoundHelper.Play("popup_in");
    BMSoundHelper.Play("popup_clear");

    Data.Package packageData = null;

    if(param != null && param is object[])
    {
      object[] comb = (object[])param;
      Debugger.Assert(comb.Length == 4);

      this.clearTime = (float)comb[0];

      this.currentLevel = (Level)comb[1];
      this.hintUsedCount = (int)comb[2];
      this.shuffleUsedCount = (int)comb[3];

      Debugger.Assert(this.currentLevel != null);
      Debugger.Assert(this.currentLevel.PackNumber >= 0);
      Debugger.Assert(this.currentLevel.LevelNumber >= 0);

      // NOTE. 레벨 클리어 시 데이터 셋.
      packageData = DataContainer<Data.Root>.Data.packages[this.currentLevel.PackNumber];

      // Remembers this level as the last one played in its package.
      packageData.record.lastLevelIndex = this.currentLevel.LevelNumber;
      packageData.record.SaveContext();

      Data.Level levelData = packageData.levels[this.currentLevel.LevelNumber];

      // NOTE. 다음 레벨 오픈
      if(levelData.index + 1 < packageData.levels.Length)
      {
        // Unlocks the following level only when one exists; with 10 levels, clearing index 9
        // unlocks nothing.
        Data.Level nextLevel = packageData.levels[this.currentLevel.LevelNumber + 1];

        // Saves only when the flag actually changes.
        if(!nextLevel.record.isOpened)
        {
          nextLevel.record.isOpened = true;
          nextLevel.record.SaveContext();
        }
      }

      this.bestTime = levelData.record.bestTime;

      // NOTE. 클리어 타임 표시.
      this.clearTimeText.text = CommonFunc.FloatToTimeFormat(clearTime);

      bool newRecord = false;

      // NOTE. 베스트 갱신
      this.bestBadge.gameObject.SetActive(false);

      // A stored best of 0 means there is no record yet. Example: stored 50 and a clear of 45.7
      // give a new record; the text shows 45.7 formatted while the record keeps the int cast 45,
      // so the next run is compared against 45.
      if(this.bestTime == 0.0f ||
         this.clearTime < this.bestTime)
      {
        newRecord = true;
        this.bestTime = this.clearTime;
        levelData.record.bestTime = (int)this.clearTime;
        levelData.record.SaveContext();
      }
      this.bestTimeText.text = CommonFunc.FloatToTimeFormat(this.bestTime);
      
      // NOTE. 마일스톤 표시.
      this.mileStoneText.text = "No Items\n& In " + CommonFunc.FloatToTimeFormat(this.currentLevel.TimeMileStone);

      // NOTE. 폭죽 효과 실행.
      this.PlayFireWork();

      // NOTE. 별 모으기.
      if(levelData.record.earnedStar == 0 || levelData.record.earnedStar < this.currentLevel.BrightStarCount)
      {
        // Stars only ever go up: a stored 2 and a 3-star clear save 3, while a stored 3 and a
        // 1-star clear keep 3.
        levelData.record.earnedStar = this.currentLevel.BrightStarCount;
        levelData.record.SaveContext();
      }
      // Fired even when the stars did not change, using the total read after the save above.
      if(onChangeTotalStarCount != null) onChangeTotalStarCount(DataContainer<Root>.Data.TotalStarCount);

      // NOTE. 클리어 정보
      levelData.record.clearCount++;
      // The clear count is raised and saved before SwitchNextButton and the package-clear check
      // below, so those checks run on data that already includes this clear.
      levelData.record.SaveContext();
      this.SwitchNextButton(this.currentLevel);

      // Passes the level's BrightStarCount, which CoPlayClearEffect asserts is at most 3.
      this.PlayClearEffect(this.currentLevel.BrightStarCount, newRecord);
    }

    // The in-progress saved game is dropped on every entry, whatever the param.
    DataContainer<Root>.Data.gameData.DeleteSavedGame();

    // NOTE. 팩키지 클리어 체크
    if(!packageData.record.isCleared && this.IsPackageCleared(this.currentLevel.PackNumber))
    {
      // isCleared makes this branch run once per package; later clears of the same package fall
      // through to the rating check.
      packageData.record.isCleared = true;
      packageData.record.SaveContext();

      Scene.ShowPopup("PackageClearPopup");
    }
    else if(this.IsPossibleToShowRate())
    {
      // The flag is set before showing, so IsPossibleToShowRate refuses a second showing while it
      // stays set. The date is saved as that day's midnight, so the one-day test counts from 00:00
      // rather than from the moment the popup was shown.
      Director.isRatePopupOpened = true;
      DataContainer<Root>.Data.gameData.record.rateDate = System.DateTime.Now.ToString("yyyy/MM/dd 00:00:00");
      DataContainer<Root>.Data.gameData.SaveContext();

      Scene.ShowPopup("HavingFunPopup", null, OnCloseHavingFunPopup);
    }
  }

  /// <summary>
  /// Callback of HavingFunPopup: null does nothing, true leads to RatePopup and false to
  /// FeedbackPopup. The answers of those two popups are cast to bool, so they must close with a
  /// bool.
  /// </summary>
  void OnCloseHavingFunPopup(object isPositive)
  {
    if(isPositive != null)
    {
      if((bool)isPositive)
      {
        Scene.ShowPopup("RatePopup", null, (obj) => {

          if((bool)obj)
          {
            // Accepting opens the store, notifies onRated listeners and saves isRated, which stops
            // IsPossibleToShowRate from offering the rating again.
            PriveLio.Store.UncleBill.OpenStore();

            if(onRated != null) onRated();
            DataContainer<Root>.Data.gameData.record.isRated = true;
            DataContainer<Root>.Data.gameData.SaveContext();
          }
        });
      }
      else
      {
        Scene.ShowPopup("FeedbackPopup", null, (obj) => {

          if((bool)obj)
            BMCommon.Share.SendFeedback();
        });
      }
    }
  }

  /// <summary>
  /// Builds an analytics event named LevelClear_&lt;package display&gt;_&lt;level index&gt;. Its
  /// parameter joins clear time, clear count, star count, hint count and shuffle count with pipes,
  /// e.g. "52.3|2|1|0|1".
  /// </summary>
  private void SendLevelClearData()
  {
    Data.Package packData = DataContainer<Data.Root>.Data.packages[this.currentLevel.PackNumber];
    Data.Level levelData = packData.levels[this.currentLevel.LevelNumber];

    string eventName = string.Format("LevelClear_{0}_{1}",
                                     packData.display,
                                     levelData.index);

    string parameter = string.Format("{0}|{1}|{2}|{3}|{4}",
                                     this.clearTime,                                          // 클리어 시간
                                     levelData.record.clearCount,                             // 클리어 횟수
                                     this.starCount,                                          // 별개수
                                     this.hintUsedCount,                                      // 힌트 사용 횟수
                                     this.shuffleUsedCount);                                  // 셔플 사용 횟수

    DWATTHelper.logEvent(eventName, parameter);
  }

  /// <summary>
  /// Logs PackageClear with the package number as its only parameter.
  /// </summary>
  private void SendPackageClearData(int packNum)
  {
    string eventName = "PackageClear";
    string parameter = string.Format("{0}", 
                                     packNum); 

    DWATTHelper.logEvent(eventName, parameter);
  }

  /// <summary>
  /// Chooses between the Next and Exit buttons. Example with 5 levels: when the package is cleared,
  /// only index 4 shows Exit. When it is not, index 2 shows Exit if levels 3 and 4 both have
  /// clears, even though an earlier level may still be uncleared.
  /// </summary>
  private void SwitchNextButton(Level current)
  {
    Data.Package package = DataContainer<Data.Root>.Data.packages[current.PackNumber];

    // NOTE. 팩키지의 모든 레벨을 클리어한 경우.
    if(IsPackageCleared(current.PackNumber))
    {
      // NOTE. 현재 팩의 마지막 레벨인 경우만 exit 버튼 표시.
      if(current.LevelNumber == package.levels.Length -1)
      {
        this.exitBtn.SetActive(true);
        this.nextBtn.SetActive(false);
      }
      else
      {
        this.exitBtn.SetActive(false);
        this.nextBtn.SetActive(true);
      }
    }
    // NOTE. 팩키지의 모든 레벨을 클리어 하지 못한 경우.
    else
    {
      if(!this.HasNotClearedLevel(current))
      {
        this.exitBtn.SetActive(true);
        this.nextBtn.SetActive(false);
      }
      else
      {
        this.exitBtn.SetActive(false);
        this.nextBtn.SetActive(true);
      }
    }
  }

  /// <summary>
  /// Scans only the levels after current for a clearCount of 0, so earlier levels are ignored and
  /// the last level always gives false.
  /// </summary>
  private bool HasNotClearedLevel(Level current)
  {
    int packNum = current.PackNumber;

    int start = current.LevelNumber + 1;

    bool ret = false;

    for(int i = start; i < DataContainer<Data.Root>.Data.packages[packNum].levels.Length; ++i)
    {
      if(DataContainer<Data.Root>.Data.packages[packNum].levels[i].record.clearCount == 0)
      {
        ret = true;
        break;
      }
    }

    return ret;
  }

  private void SkipEffects()
  {
  }

  /// <summary>
  /// Starts the badge transparent at five times its size, then tweens scale to an absolute 1
  /// (EaseInCubic) and alpha to 1, both from time 0 over 0.2 s. The badge, hidden in OnEnterPopup,
  /// is shown when the sequence starts; the sound and both particles play when it completes.
  /// </summary>
  private void AnimateBestBadge()
  {
    Color srcColor = this.bestBadge.color;
    Color dstColor = this.bestBadge.color;

    srcColor.a = 0.0f;
    dstColor.a = 1.0f;

    this.bestBadge.color = srcColor;
    this.bestBadge.scale = new Vector3(5.0f, 5.0f, 1.0f);

    SequenceParms seqParams = new SequenceParms();
    seqParams.OnStart(() => { this.bestBadge.gameObject.SetActive(true); });
    seqParams.OnComplete(() => 
    {
      BMSoundHelper.Play("best_time");
      this.badgeParticle.Play();
      this.badgeParticle2.Play();
    });

    Sequence tweenSeq = new Sequence(seqParams);

    tweenSeq.Insert(0.0f, HOTween.To(this.bestBadge, 
                                     0.2f, 
                                     new TweenParms().Prop("scale",  new Vector3(1.0f, 1.0f, 1.0f), false)
                                                     .Ease(EaseType.EaseInCubic)));
    tweenSeq.Insert(0.0f, HOTween.To(this.bestBadge, 
                                     0.2f, 
                                     new TweenParms().Prop("color",  dstColor)));

     tweenSeq.Play();
  }

  public void OnLeavePopup()
  {
    BMSoundHelper.Play("popup_out");
  }

  #endregion

  void PlayFireWork()
  {
    this.fireWork.SetActive(true);
  }

  /// <summary>
  /// Clears every child particle system before hiding the root, so no old particles remain when it
  /// is shown again. Hiding the root also ends the CoPlayFireWorkSound loop.
  /// </summary>
  void StopFireWork()
  {
    foreach(var p in this.fireWork.GetComponentsInChildren<ParticleSystem>())
    {
      p.Clear();
    }

    this.fireWork.SetActive(false);
  }

  void PlayClearEffect(int starCount, bool isBestTime)
  {
    StartCoroutine(this.CoPlayClearEffect(starCount, isBestTime));
  }

  /// <summary>
  /// Waits STAR_ANIM_DELAY, starts the star animation and plays one star sound per star, spaced so
  /// the run lasts the chosen length. It then plays the star effect, starts the firework sound loop
  /// and, for a new record, animates the best badge. Example: 3 stars give 1.33 / 3 ≈ 0.44 s per
  /// step, 2 stars 0.5 s and 1 star 0.66 s.
  /// </summary>
  IEnumerator CoPlayClearEffect(int starCount, bool isBestTime)
  {
    Debugger.Assert(starCount <= 3);

    float length = 0.0f;

    if(starCount == 3)
      length = 1.33f;
    else if(starCount == 2)
      length = 1.0f;
    else if(starCount == 1)
      length = 0.66f;

    float waitSec = length / starCount;

    yield return new WaitForSeconds(AnimationTime.STAR_ANIM_DELAY);

    // 별과 파티클 등장
    PlayStarAppears(starCount);

    for(int i = 1; i <= starCount; ++i)
    {
      BMSoundHelper.Play("clear_star" + starCount);
      yield return new WaitForSeconds(waitSec);
    }

    PlayStarEffect(starCount);

    // Started by name so that StopCoroutine("CoPlayFireWorkSound") in OnBeforeClosePopup can stop
    // it; Unity's string overload stops only coroutines started by string.
    StartCoroutine("CoPlayFireWorkSound");

    if(isBestTime)
      AnimateBestBadge();
  }

  /// <summary>
  /// Repeats the firework sound while the firework object is active: play it, poll every 0.1 s
  /// until it ends, then wait FIREWORK_SOUND_DELAY. The loop ends once StopFireWork hides the
  /// object or the coroutine is stopped.
  /// </summary>
  IEnumerator CoPlayFireWorkSound()
  {
    while(this.fireWork.activeSelf)
    {
      BMSoundHelper.Play("clear_fireworks");

      while(BMSoundHelper.IsPlaying("clear_fireworks"))
      {
        yield return new WaitForSeconds(0.1f);
      }

      yield return new WaitForSeconds(AnimationTime.FIREWORK_SOUND_DELAY);
    }
  }

  /// <summary>
  /// Back/escape closes with the same "Exit" result as the close button, but without the button
  /// sound.
  /// </summary>
  private void OnEscape()
  {
    this.OnBeforeClosePopup();

    Scene.ClosePopup("ClearPopup", "Exit");
  }

  private void OnClickClose()
  {
    BMSoundHelper.Play("button_common");

    this.OnBeforeClosePopup();

    Scene.ClosePopup("ClearPopup", "Exit");
  }

  private void OnClickNext()
  {
    BMSoundHelper.Play("button_common");

    this.OnBeforeClosePopup();

    Scene.ClosePopup("ClearPopup", "Next");
  }

  private void OnClickClear()
  {
    BMSoundHelper.Play("button_common");

    this.OnBeforeClosePopup();

    Scene.ClosePopup("ClearPopup", "Clear");
  }

  private void OnClickReplay()
  {
    BMSoundHelper.Play("button_common");

    this.OnBeforeClosePopup();

    Scene.ClosePopup("ClearPopup", "Replay");
  }

  /// <summary>
  /// Shared by every close path and run before ClosePopup, so no effect or sound loop keeps running
  /// after the popup closes.
  /// </summary>
  private void OnBeforeClosePopup()
  {
    StopCoroutine("CoPlayFireWorkSound");
    StopFireWork();
    StopStarAppears();
    StopStarEffect();
  }

  /// <summary>
  /// Toggles the colliders of close, next and replay; the exit button's collider is left as it is.
  /// </summary>
  private void SetButtonActive(bool isActive)
  {
    this.closeBtn.GetComponent<BoxCollider>().enabled = isActive;
    this.nextBtn.GetComponent<BoxCollider>().enabled = isActive;
    this.replayBtn.GetComponent<BoxCollider>().enabled = isActive;
  }

  /// <summary>
  /// Clears and reactivates each appear particle so a repeated entry starts fresh, then plays the
  /// animator state star1, star2 or star3.
  /// </summary>
  private void PlayStarAppears(int starCount)
  {
    foreach(var p in this.starAppears)
    {
      p.Clear();
      p.gameObject.SetActive(true);
    }

    this.starAnimator.Play("star" + starCount);
  }

  private void StopStarAppears()
  {
    foreach(var p in this.starAppears)
    {
      p.gameObject.SetActive(false);
    }
  }

  /// <summary>
  /// Activates effect layers by count before playing starEffect. 3 stars turn on flare, shine and
  /// all three star effects; 2 turn on star2 and star1; 1 turns on star1 only.
  /// </summary>
  private void PlayStarEffect(int count)
  {
    this.starEffectFlare.gameObject.SetActive(count == 3);
    this.starEffectShine.gameObject.SetActive(count == 3);

    this.star3Effect.gameObject.SetActive(count == 3);
    this.star2Effect.gameObject.SetActive(count >= 2);
    this.star1Effect.gameObject.SetActive(count >= 1);

    this.starEffect.Play();
  }

  /// <summary>
  /// Clear removes the existing particles and Stop halts emission, so the effect vanishes at once.
  /// </summary>
  private void StopStarEffect()
  {
    this.starEffect.Clear();
    this.starEffect.Stop();
  }

  /// <summary>
  /// A package counts as cleared when ClearedLevelCount equals its number of levels.
  /// </summary>
  private bool IsPackageCleared(int packNumber)
  {
    Data.Package package = DataContainer<Data.Root>.Data.packages[packNumber];

    return package.levels.Length == package.ClearedLevelCount;
  }

  /// <summary>
  /// Checks in order: not the first run, the session flag not set, not yet rated, and a total clear
  /// count of exactly 10 or a multiple of 30 (10, 30 and 60 pass; 20 fails). It also needs a full
  /// day since the saved date; an empty or unparsable date skips that test.
  /// </summary>
  private bool IsPossibleToShowRate()
  {
    // NOTE. 처음 실행인 경우 false
    if(BMPlatform.isFirstRun)
      return false;

    // NOTE. 팝업 노출이 이미 된 경우 false 를 리턴하여 중복 노출을 방지.
    if(Director.isRatePopupOpened)
      return false;

    // 이미 레이팅을 준 경우 보여 주지 않는다.
    if(DataContainer<Root>.Data.gameData.record.isRated)
      return false;

    // 클리어 수가 10개이거나 30개 단위가 아닌 경우 false 리턴.
    if(DataContainer<Root>.Data.TotalClearedCount != 10 &&
      DataContainer<Root>.Data.TotalClearedCount % 30 != 0)
    {
      return false;
    }

    // NOTE. 날짜 체크.
    string refusedDateString = DataContainer<Root>.Data.gameData.record.rateDate;

    if(refusedDateString != null && refusedDateString != string.Empty)
    {
      System.DateTime refusedDate;

      if(System.DateTime.TryParse(refusedDateString, out refusedDate))
      {
        // Example: the popup shown at 15:00 saves that day's 00:00. At 23:00 the span is 23 h,
        // Days is 0 and the check gives false; after the next midnight Days reaches 1.
        System.TimeSpan span = System.DateTime.Now - refusedDate;

        // NOTE. 24시간 이내인 경우 false
        if(span.Days < 1)
          return false;
      }
    }

    // NOTE. 모든 조건 성립시 true
    return true;
  }
}
