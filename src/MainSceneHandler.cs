/*
 * Runs the title screen. Entering the scene keeps the main music going, picks the layout with or
 * without the ad button, re-enables the start button, creates the coin display once when the
 * Director allows it, and may show an update notice. Pressing start disables the button and stops
 * both effects. It then goes straight to the package list or, when a saved level exists, shows a
 * popup to continue it, start over or cancel. Other handlers open settings, feedback, purchase,
 * restore and the store, and escape asks before quitting.
 */
using PriveLio.Context;
using PriveLio.Diagnostics;
using PriveLio.Store;
using UncleBill = PriveLio.Store.UncleBill;

using Data;
using UnityEngine;

public class MainSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    #region variables

    //UI Element
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;
    [SerializeField] ParticleSystem startBtnEffect;
    [SerializeField] ParticleSystem titleLogoEffect;
    [SerializeField] GameObject withAdLayout;
    [SerializeField] GameObject withoutAdLayout;
    [SerializeField] GameObject startBtn;
    CoinUIControl coinUi;

    /// <summary>
    /// Static, so subscribers stay attached across handler instances; OnClickRate raises it before
    /// the rated flag is saved.
    /// </summary>
    public static event System.Action onRated;


    #endregion

    #region IHandlerBase

    public void DoDataExchange()
    {

    }

    #endregion

    #region IGameScene

    public void OnEnterScene(object param)
    {
        if (BMSoundHelper.IsPlaying("bgm_main") == false)
        {
            BMSoundHelper.PlayBGM("bgm_main");
        }

        SwitchButtonLayout(!UncleBill.IsRich);
        ActivateStartBtn(true);
        // The coin display is built only while coinUi is null, so later entries reuse the same
        // one.
        if (Director.IS_DEPLOY_COIN_UI && coinUi == null)
            coinUi = Director.instance.CreateCoinUI(cam, transform, -5f).GetComponent<CoinUIControl>();
        RefreshCoinUI();
        ShowUpdateNotice();
    }

    public void OnLeaveScene()
    {
    }

    #endregion

    #region handle UI Element

    void OnClickStart(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_start", false);

        // Turning off the collider stops further taps while the popup or scene change is pending.
        // Only the Cancel branch turns it back on, and neither effect is restarted there.
        ActivateStartBtn(false);
        SwitchStartBtnEffect(false);

        OnBeforeLeaveScene();
        if (HasSavedGame())
        {
            Scene.ShowPopup("BoardContinuePopup", null, delegate (object obj)
            {
                string command = (string)obj;
                if (command == "Continue")
                {
                    // The saved level is read into a local before DeleteSavedGame runs, and that
                    // local is what PlayScene receives.
                    Data.Level level = DataContainer<Data.Root>.Data.gameData.record.savedLevel;
                    Scene.ChangeTo("PlayScene", level);
                    DataContainer<Data.Root>.Data.gameData.DeleteSavedGame();
                }
                else if (command == "New")
                {
                    Scene.ChangeTo("PackageScene");
                    DataContainer<Data.Root>.Data.gameData.DeleteSavedGame();
                    // Starting over also resets the saved play time and saves the record, which
                    // the Continue branch does not do here.
                    DataContainer<Data.Root>.Data.gameData.record.savedPlayTime = 0;
                    DataContainer<Data.Root>.Data.gameData.SaveContext();

                }
                else if (command == "Cancel")
                {
                    ActivateStartBtn(true);
                }
            });
        }
        else
        {
            Scene.ChangeTo("PackageScene");
        }
    }


    private bool HasSavedGame()
    {
        Data.Level savedLevel = DataContainer<Data.Root>.Data.gameData.record.savedLevel;
        Debug.Log("HasSavedGame : " + (savedLevel != null));
        // A saved game exists exactly when savedLevel is non-null.
        return (savedLevel != null);
    }


    void OnDownStartButton(tk2dUIItem item)
    {
        SwitchStartBtnEffect(false);
    }
    void OnUpStartButton(tk2dUIItem item)
    {
        SwitchStartBtnEffect(true);
    }

    void ActivateStartBtn(bool isActivate)
    {
        startBtn.GetComponent<BoxCollider>().enabled = isActivate;
    }
    void SwitchStartBtnEffect(bool isActive)
    {
        if (isActive)
        {
            startBtnEffect.Play();
        }
        else
        {
            // Clear removes particles already on screen, so the effect vanishes at once instead of
            // fading out after Stop.
            startBtnEffect.Clear();
            startBtnEffect.Stop();
        }
    }

    void OnBeforeLeaveScene()
    {
        titleLogoEffect.Clear();
        titleLogoEffect.Stop();
    }

    void OnEscape()
    {
        Scene.ShowPopup("ExitPopup", null, OnCloseExitPopup);
    }
    void OnCloseExitPopup(object param)
    {
        // The exit popup must hand back a bool; true quits, and false just leaves the popup
        // closed.
        Debugger.Assert(param != null && param is bool);

        if ((bool)param == true)
        {
            QuitApplication();
        }
        else
        {

        }
    }

    void QuitApplication()
    {
        PriveLio.NativeInterface.ApplicationQuit();
    }




    void OnClickSetting()
    {
        BMSoundHelper.Play("button_common", false);
        Scene.ShowPopup("SettingPopup");
    }


    void OnClickContact()
    {
        BMSoundHelper.Play("button_common", false);
        BMCommon.Share.SendFeedback();
    }


    void OnClickRemoveAd()
    {
        BMSoundHelper.Play("button_common", false);
        CommonFunc.RemoveAd(delegate (bool success)
        {
            SwitchButtonLayout(!success);
        });
    }

    void OnClickRestore()
    {
        BMSoundHelper.Play("button_common", false);
        CommonFunc.RestorePurchase();
    }


    void OnClickRate()
    {
        BMSoundHelper.Play("button_common", false);
        UncleBill.OpenStore();

        //로깅
        if (onRated != null) onRated();
        // The rated flag is set and saved as soon as the store opens, whatever the player does
        // there.
        DataContainer<Data.Root>.Data.gameData.record.isRated = true;
        DataContainer<Data.Root>.Data.gameData.SaveContext();
    }



    #endregion

    void SwitchButtonLayout(bool isAdOn)
    {
        // Exactly one of the two layouts is active at a time.
        withAdLayout.SetActive(isAdOn);
        withoutAdLayout.SetActive(!isAdOn);
    }

    public void RefreshCoinUI()
    {
        if (coinUi != null)
            coinUi.InvalidateCoinCount();
    }



    #region [UPDATE NOTICE]
    void ShowUpdateNotice(System.Action callback = null)
    {
        // The callback runs after the popup closes, or at once when there is no notice.
        if (HasUpdateNotice())
        {
            Scene.ShowPopup("UpdatePopup", null, delegate (object obj)
            {
                if (callback != null)
                    callback();
            });
        }
        else
        {
            if (callback != null)
                callback();
        }
    }



    bool HasUpdateNotice()
    {
        bool hasNotice = false;

        // There is no notice on first run, before the tutorial is cleared, or when the stored
        // version matches Application.version; otherwise one is due.
        if (BMPlatform.isFirstRun || DataContainer<Data.Root>.Data.gameData.record.isTutorialClear == false)
        {
            hasNotice = false;
        }
        else if (DataContainer<Data.Root>.Data.gameData.record.lastUpdateVersion == Application.version)
        {
            hasNotice = false;
        }
        else
        {
            hasNotice = true;
        }

        //버전 기록은 항상 해줘야함.
        DataContainer<Data.Root>.Data.gameData.record.lastUpdateVersion = Application.version;
        // The current version is written and saved on every call, even when no notice is shown. A
        // second call right after returns false, so a notice appears at most once per version
        // change.
        DataContainer<Data.Root>.Data.gameData.SaveContext();

        return hasNotice;
    }
    #endregion

}
