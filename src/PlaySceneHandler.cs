/*
 * Runs the play scene for one mahjong board. OnEnterScene picks a start path from its parameter,
 * StartGame builds a Mahjong model over the shared UIController and subscribes to its events, and
 * SetupGame fills the timer, star, mission and level labels from that model. The controller's
 * events then drive the HUD, and its game-over event leads to clear, continue, fail or daily
 * popups, whose result strings restart the level, load the next one, resume with a shuffle, or
 * change scene. Pausing is gated on the model's state. Leaving the scene deletes the saved game
 * and zeroes the saved play time.
 */
using PriveLio.Context;
using PriveLio.Diagnostics;
using Data;
using Holoville.HOTween;
using UnityEngine;

public class PlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;

    [SerializeField]
    private UIController controller;

    /// <summary>
    /// Receives the pack-and-level label written by SetLevelInfoText, such as the pack display
    /// followed by the one-based level number.
    /// </summary>
    [SerializeField]
    private tk2dTextMesh matchablePair;

    /// <summary>
    /// Shows the count passed by the controller's onUpdateMatchableCount event.
    /// </summary>
    [SerializeField]
    private tk2dTextMesh remainCount;

    [SerializeField]
    private tk2dTextMesh playTime;

    /// <summary>
    /// Tiled background sized in Start to twice the camera's pixel width and height.
    /// </summary>
    [SerializeField]
    private tk2dTiledSprite bg;

    [SerializeField]
    private tk2dSprite star1;

    [SerializeField]
    private tk2dSprite star2;

    [SerializeField]
    private tk2dSprite star3;

    [SerializeField]
    private tk2dTextMesh missionText;

    /// <summary>
    /// Played when an animated star update shows two stars, as the third star goes dark; star2Drop
    /// plays for one star.
    /// </summary>
    [SerializeField]
    private ParticleSystem star3Drop;

    [SerializeField]
    private ParticleSystem star2Drop;

    [SerializeField]
    private tk2dUIToggleButton autoZoomToggle;

    /// <summary>
    /// Pressed-state sprite of the auto zoom toggle, switched between the on and off images by
    /// SetAutoZoomPressImage.
    /// </summary>
    [SerializeField]
    private tk2dSprite autoZoomDown;

    [SerializeField]
    private GameObject timerRoot;

    [SerializeField]
    private GameObject leftTileRoot;

    [SerializeField]
    private GameObject goalRoot;

    /// <summary>
    /// Label faded in and out by PlayZoomTextSequence; its GameObject name also serves as the
    /// HOTween sequence id.
    /// </summary>
    [SerializeField]
    private tk2dTextMesh autoZoomText;

    // 튜토리얼 진행중 여부
    private bool isOnTutorial;

    // Whether the board is a daily puzzle
    private bool isDaily;

    /// <summary>
    /// Current board model. It is null before the first start and after Reset, and IsButtonEnable,
    /// PauseGame and ResumeGame treat null as no game.
    /// </summary>
    private Mahjong mahjong;

    // 에디터 모드인지
    private bool isEditorMode = false;

    // 테스트 레벨 정보
    private LevelEditor.TestLevelInfo lvInfo;

    private void Start()
    {
        SetBackgroundDimension();
    }

    private void Update()
    {
    }

    #region IHandlerBase members

    public void DoDataExchange()
    {
    }

    public void OnEnterScene(object param)
    {
        Scene.ShowOverlay("PlayOverlay", null);

        SetAutoZoomToggle();

        // The param shape picks the start path: a two-element object[] {pack, level} starts a
        // fresh level, {month, day, true} a daily puzzle, and a Level resumes a saved board. Any
        // other value starts nothing.
        isDaily = param is object[] && ((object[])param).Length == 3;
        if (param != null && param is object[])
        {
            object[] parms = (object[])param;
            Debugger.Assert(parms.Length == 2 || isDaily);

            // For a daily puzzle the first two elements are the month and day, which become the
            // pack and level numbers; the third element is only counted by isDaily.
            int packNum = (int)parms[0];
            int levelNum = (int)parms[1];

            StartGame(packNum, levelNum);
        }
        else if (param != null && param is Data.Level)
        {
            StartGame((Data.Level)param);
        }
    }

    public void OnLeaveScene()
    {
        Scene.CloseOverlay("PlayOverlay");

        // 저장된 레벨을 지워준다.
        DataContainer<Root>.Data.gameData.DeleteSavedGame();

        // The zeroed time is persisted by SaveContext right after the saved board is deleted.
        DataContainer<Root>.Data.gameData.record.savedPlayTime = 0;
        DataContainer<Root>.Data.gameData.SaveContext();
    }

    #endregion

    /// <summary>
    /// Opens the pause popup unless a tutorial is running or the popup is already open, so repeated
    /// presses do not stack popups.
    /// </summary>
    private void OnEscape()
    {
        if (isOnTutorial)
            return;

        if (!Scene.IsPopupOpen("PausePopup"))
        {
            PauseGame();

            Scene.ShowPopup("PausePopup", null, OnClosePausePopup);
        }
    }

    private void SetBackgroundDimension()
    {
        tk2dCamera tkCam = cam.GetComponent<tk2dCamera>();
        bg.dimensions = new Vector2(cam.pixelWidth * 2, cam.pixelHeight * 2);
    }

    /// <summary>
    /// Any running game is reset first, so the old handlers are removed before SetupController adds
    /// them again; without this, each restart would add another subscription and every controller
    /// event would run once more per restart.
    /// </summary>
    private void StartGame(int packNum, int levelNum)
    {
        if (mahjong != null)
            Reset();

        //처음 패키지가 열려 있고 튜토리얼을 하지 않았으면 튜토리얼
        if (!isDaily && packNum == 0 && levelNum == 0 && !DataContainer<Root>.Data.gameData.record.isTutorialClear)
        {
            isOnTutorial = true;
            Scene.SendMessage<PlayOverlayHandler>("SwitchUI", true);
        }
        else
        {
            isOnTutorial = false;
            Scene.SendMessage<PlayOverlayHandler>("SwitchUI", false);
        }

        SetupController();

        // isDaily is set in OnEnterScene and kept for restarts and next-level starts, because
        // RestartGame and OnCloseClearPopup call this overload without it.
        mahjong = new Mahjong(packNum, levelNum, controller, isDaily);

        SetupGame();
    }

    //저장된 레벨로 시작하는 오버로드 스타트게임 메소드
    private void StartGame(Data.Level lv)
    {
        if (mahjong != null)
            Reset();

        SetupController();

        // The saved play time and star count are restored into the new board. isOnTutorial and the
        // overlay UI are left as they were.
        int playTime = DataContainer<Root>.Data.gameData.record.savedPlayTime;
        int starCount = DataContainer<Root>.Data.gameData.record.savedStarCount;

        mahjong = new Mahjong(lv, controller);

        SetupGame(playTime, starCount, false);
    }

    private void SetupController()
    {
        controller.onGameStart += OnGameStart;
        controller.onUpdateMatchableCount += OnUpdateMatchableCount;
        controller.onTimeChanged += OnTimeChanged;
        controller.onStarCountChanged += OnStarCountChanged;
        controller.onGameOver += OnGameOver;
    }

    /// <summary>
    /// The defaults describe a fresh level: zero seconds, three stars and an animated star update.
    /// The model's PlayTime is set before OnTimeChanged, so the label and the model agree.
    /// </summary>
    private void SetupGame(int playTime = 0, int starCount = 3, bool needAnim = true)
    {
        Debugger.Assert(mahjong != null);

        // Started only if not already playing, so restarts and next levels keep the track going.
        if (!BMSoundHelper.IsPlaying("bgm_play"))
            BMSoundHelper.PlayBGM("bgm_play");

        mahjong.PlayTime = playTime;
        OnTimeChanged(playTime);

        SetMissionText();
        // SetBrightStars plays particles only for counts one and two, so a fresh three-star start
        // drops nothing. A resumed board skips the particles, so a saved count of one or two does
        // not replay a drop.
        if (needAnim)
        {
            OnStarCountChanged(starCount);
        }
        else
        {
            SetBrightStars(starCount, false);
        }

        ToggleTimer();
        ToggleGoal();
        ToggleLeftTile();

        SetLevelInfoText();
        SendStageStartEvent();
    }

    /// <summary>
    /// Resets the controller and unsubscribes the same five handlers SetupController adds. It then
    /// clears the time label and drops the model, so button and pause checks see no game until the
    /// next start.
    /// </summary>
    private void Reset()
    {
        controller.Reset();
        controller.onGameStart -= OnGameStart;
        controller.onUpdateMatchableCount -= OnUpdateMatchableCount;
        controller.onTimeChanged -= OnTimeChanged;
        controller.onStarCountChanged -= OnStarCountChanged;
        controller.onGameOver -= OnGameOver;
        playTime.text = CommonFunc.FloatToTimeFormat(0);
        mahjong = null;
    }

    /// <summary>
    /// Replays the current pack and level through the numeric StartGame, so a board resumed from a
    /// saved Level restarts as a fresh level. In editor mode nothing happens.
    /// </summary>
    private void RestartGame()
    {
        int packNum = mahjong.CurrentLevel.PackNumber;
        int levelNum = mahjong.CurrentLevel.LevelNumber;

        if (!isEditorMode)
        {
            StartGame(packNum, levelNum);
        }
    }

    /// <summary>
    /// On suspend outside a tutorial, the game is paused and saved. Any other call, including a
    /// suspend during a tutorial, resumes only if neither the pause popup nor the store popup is
    /// open, and ResumeGame itself acts only from PAUSE.
    /// </summary>
    private void OnApplicationPause(bool isPaused)
    {
        if (isPaused && !isOnTutorial)
        {
            PauseGame();
            if (mahjong != null)
            {
                // While the continue popup is showing after a loss, the board is paused but not
                // saved.
                if (Scene.IsPopupOpen("ContinuePopup"))
                    return;


                mahjong.SaveCurrentGame(); // 현재 진행하던 게임을 저장한다.
            }
        }
        else if (!Scene.IsPopupOpen("PausePopup") && !Scene.IsPopupOpen("StorePopup"))
        {
            ResumeGame();
        }
    }

    private void OnApplicationQuit()
    {
    }

    /// <summary>
    /// Acts only when a model exists and is in PLAY, so calls after a win, a loss or an earlier
    /// pause do nothing.
    /// </summary>
    public void PauseGame()
    {
        if (mahjong == null || mahjong.State != Mahjong.GameState.PLAY)
            return;

        if (mahjong.State == Mahjong.GameState.PAUSE)
            return;

        controller.Pause();
    }

    /// <summary>
    /// Resumes only from PAUSE; a null model or any other state is ignored.
    /// </summary>
    public void ResumeGame()
    {
        if (mahjong == null || mahjong.State != Mahjong.GameState.PAUSE)
            return;

        controller.Resume();
    }

    private void SetAutoZoomToggle()
    {
        bool isOn = DataContainer<Root>.Data.gameData.record.setting.isAutoZoomOn;

        autoZoomToggle.IsOn = isOn;

        SetAutoZoomPressImage(isOn);
    }

    private void OnClickPause()
    {
        if (!IsButtonEnable())
            return;

        if (isOnTutorial)
            return;

        //포즈 사운드 임시로 buttom_common으로
        BMSoundHelper.Play("button_common");

        PauseGame();

        Scene.ShowPopup("PausePopup", null, OnClosePausePopup);
    }

    /// <summary>
    /// Restart and Exit end the analytics stage as a failure before leaving. Any result other than
    /// the three handled here leaves the game paused.
    /// </summary>
    private void OnClosePausePopup(object obj)
    {
        string strResult = (string)obj;

        if (strResult == "Restart")
        {
            DWATTHelper.endStageEvent(false);
            RestartGame();
        }
        else if (strResult == "Play")
        {
            ResumeGame();
        }
        else if (strResult == "Exit")
        {
            DWATTHelper.endStageEvent(false);
            if (isDaily)
            {
                OnCloseDailyPopup(strResult);
                return;
            }
            // Builds the pack's level meshes first, then changes to LevelScene in the callback,
            // passing the current pack and level.
            Director.BuildLevelMeshDic(mahjong.CurrentLevel.PackNumber,
                () => { Scene.ChangeTo("LevelScene", mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber); });
        }
    }

    private void OnClickHint()
    {
        // IsButtonEnable blocks hint, shuffle, pause and auto zoom while there is no model or the
        // game is won or lost.
        if (!IsButtonEnable())
            return;

        controller.Hint();

        BMSoundHelper.Play("item_hint");
    }

    private void OnClickShuffle()
    {
        if (!IsButtonEnable())
            return;

        controller.Shuffle();
    }

    private void OnClickAutoZoom(tk2dUIToggleButton button)
    {
        if (!IsButtonEnable())
            return;

        BMSoundHelper.Play("option_autozoom");

        // The same button.IsOn value sets the pressed image, the controller's zoom mode and the
        // on/off label.
        SetAutoZoomPressImage(button.IsOn);

        controller.AutoZoom(button.IsOn);
        AnimateAutoZoomText(button.IsOn);
    }

    private void OnClickCheat()
    {
    }

    private void AnimateAutoZoomText(bool isOn)
    {
        autoZoomText.text = isOn ? "Auto Fit On" : "Auto Fit Off";
        PlayZoomTextSequence();
    }

    /// <summary>
    /// Completing any earlier sequence with this id first keeps rapid toggles from overlapping
    /// tweens. The label scales from 0.9 to 1.2 while fading in over ZOOM_FADE_IN, waits
    /// ZOOM_WAIT_TIME, then fades to transparent over ZOOM_FADE_OUT. OnComplete sets the
    /// transparent color and the 1.2 scale again, so the label ends hidden.
    /// </summary>
    private void PlayZoomTextSequence()
    {
        HOTween.Complete(autoZoomText.name);

        Color startColor = autoZoomText.color;
        Color endColor = autoZoomText.color;

        startColor.a = 0;
        endColor.a = 1;

        SequenceParms sp = new SequenceParms();

        sp.Id(autoZoomText.name);

        autoZoomText.color = startColor;
        autoZoomText.transform.localScale = new Vector3(0.9f, 0.9f, 1.0f);

        sp.OnStart(delegate { });

        sp.OnComplete(
                delegate
                {
                    autoZoomText.color = startColor;
                    autoZoomText.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
                }
            );

        Sequence sq = new Sequence(sp);

        sq.Insert(0,
              HOTween.To(autoZoomText.transform,
                         AnimationTime.ZOOM_FADE_IN,
                         new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1.0f))));
        sq.Insert(0,
              HOTween.To(autoZoomText, AnimationTime.ZOOM_FADE_IN, new TweenParms().Prop("color", endColor)));
        sq.AppendInterval(AnimationTime.ZOOM_WAIT_TIME);
        sq.Append(HOTween.To(autoZoomText, AnimationTime.ZOOM_FADE_OUT, new TweenParms().Prop("color", startColor)));

        sq.Play();
    }

    /// <summary>
    /// Picks the pressed sprite that matches the zoom state.
    /// </summary>
    private void SetAutoZoomPressImage(bool isOn)
    {
        string img = "bottom_zoom_off_p";

        if (isOn)
        {
            img = "bottom_zoom_on_p";
        }
        else
        {
            img = "bottom_zoom_off_p";
        }

        autoZoomDown.SetSprite(img);
    }

    private void OnClickToEditor()
    {

    }

    /// <summary>
    /// The tutorial begins only when the controller reports the game has started, not directly in
    /// StartGame.
    /// </summary>
    private void OnGameStart()
    {
        if (isOnTutorial)
            controller.PlayTutorial();
    }

    private void OnUpdateMatchableCount(int count)
    {
        remainCount.text = count.ToString();
    }


    private void OnTimeChanged(float _playTime)
    {
        playTime.text = CommonFunc.FloatToTimeFormat(_playTime);
    }

    /// <summary>
    /// Stars and mission text are refreshed together on every star change.
    /// </summary>
    private void OnStarCountChanged(int count)
    {
        SetBrightStars(count);
        SetMissionText();
    }

    /// <summary>
    /// The played pack's name; a daily puzzle's is its month's.
    /// </summary>
    private string PackDisplay
    {
        get
        {
            if (isDaily)
                return CommonFunc.GetDailyMonth(mahjong.CurrentLevel.PackNumber).ToString("MMMM");

            return DataContainer<Root>.Data.packages[mahjong.CurrentLevel.PackNumber].display;
        }
    }

    /// <summary>
    /// Uses the zero-based LevelNumber, so pack display P and level 4 give "P_4", while the
    /// on-screen label shows 5.
    /// </summary>
    private void SendStageStartEvent()
    {
        int stage = mahjong.CurrentLevel.LevelNumber;
        string stageFullName = string.Format("{0}_{1}", PackDisplay, stage);

        DWATTHelper.startStageEvent(stageFullName);
    }

    private void SetLevelInfoText()
    {
        // One is added for display, so LevelNumber 0 shows as "P-1".
        int levelNum = mahjong.CurrentLevel.LevelNumber+1;

        string levelInfoText = string.Format("{0}-{1}", PackDisplay, levelNum);

        matchablePair.text = levelInfoText;
    }

    /// <summary>
    /// After any item use the mission reads Complete. Otherwise it asks for no items and, until the
    /// level's time milestone has passed, also asks to finish within that milestone.
    /// </summary>
    private void SetMissionText()
    {
        if (mahjong.CurrentLevel.HasItemUsed)
        {
            missionText.text = "Complete";
        }
        else
        {
            if (!mahjong.CurrentLevel.IsTimeMileStonePassed)
                missionText.text = "No Items\n& In " + CommonFunc.FloatToTimeFormat(mahjong.CurrentLevel.TimeMileStone);
            else
            {
                missionText.text = "No Items";
            }
        }

    }

    /// <summary>
    /// Any state other than WIN and LOSE counts as enabled, including PAUSE.
    /// </summary>
    private bool IsButtonEnable()
    {
        if (mahjong == null
            || mahjong.State == Mahjong.GameState.WIN || mahjong.State == Mahjong.GameState.LOSE)
            return false;

        return true;
    }

    /// <summary>
    /// Counts outside 1 to 3 leave all three sprites unchanged.
    /// </summary>
    private void SetBrightStars(int count, bool needAnim = true)
    {
        string brightStar = "top_star_n";
        string darkStar = "top_star_d";

        switch (count)
        {
            case 1:
                star1.SetSprite(brightStar);
                star2.SetSprite(darkStar);
                star3.SetSprite(darkStar);
                if (needAnim)
                {
                    star2Drop.Play();
                }
                break;
            case 2:
                star1.SetSprite(brightStar);
                star2.SetSprite(brightStar);
                star3.SetSprite(darkStar);
                if (needAnim)
                {
                    star3Drop.Play();
                }
                break;
            case 3:
                star1.SetSprite(brightStar);
                star2.SetSprite(brightStar);
                star3.SetSprite(brightStar);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows or hides the timer group from the saved setting; SetupGame calls this at each start.
    /// </summary>
    public void ToggleTimer()
    {
        if (DataContainer<Root>.Data.gameData.record.setting.isShowTimeOn)
            timerRoot.gameObject.SetActive(true);
        else
            timerRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the remaining-match group from the saved setting.
    /// </summary>
    public void ToggleLeftTile()
    {
        if (DataContainer<Root>.Data.gameData.record.setting.isShowLeftMatchOn)
            leftTileRoot.gameObject.SetActive(true);
        else
            leftTileRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the goal group from the saved setting.
    /// </summary>
    public void ToggleGoal()
    {
        if (DataContainer<Root>.Data.gameData.record.setting.isShowGoalsOn)
            goalRoot.gameObject.SetActive(true);
        else
            goalRoot.gameObject.SetActive(false);
    }

    public void ToggleUnmatchableEffect()
    {
        controller.ToggleUnmatchableEffect();
    }

    private void OnGameOver(bool isWin)
    {
        // Time, level, hint use and shuffle use are passed to the clear and fail popups.
        object[] parms = new object[] {
            mahjong.PlayTime,
            mahjong.CurrentLevel,
            mahjong.HintUsed,
            mahjong.ShuffleUsed };

        // A daily puzzle ends in its own popups, which take {time, level}.
        if (isDaily)
        {
            DWATTHelper.endStageEvent(isWin);
            Scene.ShowPopup(isWin ? "DailyClearPopup" : "DailyFailPopup", new object[] { mahjong.PlayTime, mahjong.CurrentLevel }, OnCloseDailyPopup);
            return;
        }

        if (isWin)
        {
            DWATTHelper.endStageEvent(true, mahjong.CurrentLevel.BrightStarCount);
            Scene.ShowPopup("ClearPopup", parms, OnCloseClearPopup);
        }
        else
        {
            // Each time the continue popup appears, the level's persisted continueCount rises by
            // one and is logged.
            SendContinueShowData();

            // GiveUp ends the stage and shows the fail popup. ShowAd plays a rewarded video, and
            // on success resumes the board and calls Shuffle(true). Free resumes and shuffles the
            // same way without a video. Any other result does nothing.
            Scene.ShowPopup("ContinuePopup", null, (obj) =>
                {
                    string popupResult = (string)obj;

                    if (popupResult == "GiveUp")
                    {
                        DWATTHelper.endStageEvent(false);
                        Scene.ShowPopup("FailPopup", parms, OnCloseFailPopup);
                    }
                    else if (popupResult == "ShowAd")
                    {
                        // If no video is available the player gets the fail popup, as on a give-up.
                        if (!AdManager.IsPossibleToShowVideo())
                        {
                            DWATTHelper.endStageEvent(false);
                            Scene.ShowPopup("FailPopup", parms, OnCloseFailPopup);
                            return;
                        }

                        AdManager.ShowVideo("videoReward", (success) =>
                            {
                                if (success)
                                {
                                    controller.Resume();
                                    controller.Shuffle(true);
                                }
                                else
                                {
                                    DWATTHelper.endStageEvent(false);

                                    Scene.ShowPopup("FailPopup", parms, OnCloseFailPopup);
                                }
                            });
                    }
                    else if (popupResult == "Free")
                    {
                        controller.Resume();
                        controller.Shuffle(true);
                    }
                });
        }
    }

    /// <summary>
    /// Reached only for non-daily losses, so PackNumber indexes the regular pack list. The event
    /// name uses level.index rather than LevelNumber.
    /// </summary>
    private void SendContinueShowData()
    {
        Package package = DataContainer<Root>.Data.packages[mahjong.CurrentLevel.PackNumber];
        Data.Level level = package.levels[mahjong.CurrentLevel.LevelNumber];

        string stageFullName = string.Format("LevelContinue_{0}_{1}", package.display, level.index);

        ++level.record.continueCount;
        level.SaveContext();

        DWATTHelper.logEvent(stageFullName, string.Format("{0}", level.record.continueCount));
    }

    /// <summary>
    /// Next wraps to level 0 of the same pack after the last level, so with 20 levels, clearing
    /// level 19 starts level 0. Clear goes to LevelScene at level 0, Exit goes there at the current
    /// level, and any other result restarts the level.
    /// </summary>
    private void OnCloseClearPopup(object obj)
    {
        string popupResult = (string)obj;

        int packNum = mahjong.CurrentLevel.PackNumber;
        int levelNum = mahjong.CurrentLevel.LevelNumber;

        if (popupResult == "Next")
        {
            int nextLv = 0;
            if (levelNum + 1 < DataContainer<Root>.Data.packages[packNum].levels.Length)
                nextLv = levelNum + 1;

            StartGame(packNum, nextLv);
        }
        else if (popupResult == "Clear")
        {
            Director.BuildLevelMeshDic(mahjong.CurrentLevel.PackNumber,
            () => { Scene.ChangeTo("LevelScene", mahjong.CurrentLevel.PackNumber, 0); });
        }
        else if (popupResult == "Exit")
        {
            Director.BuildLevelMeshDic(mahjong.CurrentLevel.PackNumber,
            () => { Scene.ChangeTo("LevelScene", mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber); });
        }
        else
            RestartGame();
    }

    /// <summary>
    /// True when the pack's cleared level count equals its number of levels.
    /// </summary>
    private bool IsPackageCleared(int packNumber)
    {
        Package package = DataContainer<Root>.Data.packages[packNumber];

        return package.levels.Length == package.ClearedLevelCount;
    }

    /// <summary>
    /// Scans from current upward for the first level with clearCount 0. If none is found it returns
    /// 0, the same value as when level 0 itself is the answer.
    /// </summary>
    private int GetNextNotClearedLevel(int packNum, int current)
    {
        int result = 0;

        for (int i = current; i < DataContainer<Root>.Data.packages[packNum].levels.Length; ++i)
        {
            if (DataContainer<Root>.Data.packages[packNum].levels[i].record.clearCount == 0)
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Replay plays the same day again; any other result returns to DailyScene on the played
    /// month and day.
    /// </summary>
    private void OnCloseDailyPopup(object obj)
    {
        if ((string)obj == "Replay")
            RestartGame();
        else
            Scene.ChangeTo("DailyScene", DailySceneHandler.PrevScene.PLAY, mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber);
    }

    /// <summary>
    /// Results other than Replay and Close leave the scene as it is.
    /// </summary>
    private void OnCloseFailPopup(object obj)
    {
        string popupResult = (string)obj;

        if (popupResult == "Replay")
        {
            RestartGame();
        }
        else if (popupResult == "Close")
        {
            Director.BuildLevelMeshDic(mahjong.CurrentLevel.PackNumber,
                () => { Scene.ChangeTo("LevelScene", mahjong.CurrentLevel.PackNumber, mahjong.CurrentLevel.LevelNumber); });
        }
    }
}
