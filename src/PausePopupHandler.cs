/*
 * Pause popup that sets its music and sound toggles from the saved settings when shown, saves each
 * toggle change, and closes itself through Scene.ClosePopup with a result string of "Play", "Exit"
 * or "Restart". Other buttons open the how-to-play or settings popups. SettingPopupHandler calls
 * ToggleMusicButton and ToggleSoundButton by message so these toggles follow changes made there.
 */
using UnityEngine;
using Data;

public class PausePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	#region Variables (Serialize)
	
	[SerializeField]
	Camera cam;
	[SerializeField]
	GameObject curtain;	

	[SerializeField]
	tk2dUIToggleButton musicToggle;
	[SerializeField]
	tk2dUIToggleButton soundToggle;
	#endregion

	/// <summary>
	/// Raised after the how-to-play popup is opened from this popup; skipped when nothing has
	/// subscribed.
	/// </summary>
	public static event System.Action onClickHowToPlayAchieve;


	#region DoDataExchange

	public void DoDataExchange ()
	{
	}

	#endregion


	#region Interface

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");
		ToggleMusicButton();
		ToggleSoundButton();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}

	#endregion


	#region Events

	void OnClickClose()
	{
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("PausePopup", "Play");
	}

	void OnEscape()
	{
		Scene.ClosePopup("PausePopup", "Play");
	}

	void OnClickMusicBtn(tk2dUIToggleButton toggle)
	{
		BMSoundHelper.Play("button_common");

		DataContainer<Root>.Data.gameData.record.setting.isMusicOn = toggle.IsOn;
		DataContainer<Root>.Data.gameData.SaveContext();

		BMSoundHelper.EnableBGM = toggle.IsOn;

		// Turning music on starts the current scene's BGM only if it is not already playing; only
		// MainScene and PlayScene get one here.
		if (toggle.IsOn == true)
		{
			if (Scene.CurrentScene().name == "MainScene")
			{
				if (BMSoundHelper.IsPlaying("bgm_main") == false)
					BMSoundHelper.PlayBGM("bgm_main", 0, true, true);
			}
			else if (Scene.CurrentScene().name == "PlayScene")
			{
				if (BMSoundHelper.IsPlaying("bgm_play") == false)
					BMSoundHelper.PlayBGM("bgm_play", 0, true, true);
			}
		}
		else
		{
			BMSoundHelper.StopBGM(0, true, 0.5f);
		}
	}

	void OnClickSoundBtn(tk2dUIToggleButton toggle)
	{
		DataContainer<Root>.Data.gameData.record.setting.isSoundOn = toggle.IsOn;
		DataContainer<Root>.Data.gameData.SaveContext();

		BMSoundHelper.EnableSFX = toggle.IsOn;
		// Unlike the music toggle, the click sound is played after the new SFX setting has been
		// applied.
		BMSoundHelper.Play("button_common");
	}	

	void OnClickHowToPlay()
	{
		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("HowToPlayPopup");
		if (onClickHowToPlayAchieve != null) onClickHowToPlayAchieve();
	}

	void OnClickSetting()
	{
		BMSoundHelper.Play("button_common");
		Scene.ShowPopup("SettingPopup");
	}

	void OnClickExit()
	{
		BMSoundHelper.Play("button_common");

		// Stops the music before exiting only when bgm_play is the one playing.
		if (BMSoundHelper.IsPlaying("bgm_play") == true)
			BMSoundHelper.StopBGM(0, true, 0.5f);

		Scene.ClosePopup("PausePopup", "Exit");
	}

	void OnClickPlay()
	{
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("PausePopup", "Play");
	}

	void OnClickRestart()
	{
		BMSoundHelper.Play("button_common");

		// Restart needs confirmation: the pause popup closes with "Restart" only when
		// NewBoardPopup hands back true, and otherwise stays open.
		Scene.ShowPopup("NewBoardPopup", null, delegate (object obj)
		{
			if ((bool)obj == true)
			{
				Scene.ClosePopup("PausePopup", "Restart");
			}
		});
	}
	#endregion	


	#region Process

	/// <summary>
	/// Also invoked by message from SettingPopupHandler so this toggle tracks a change made there.
	/// </summary>
	void ToggleMusicButton()
	{
		musicToggle.IsOn = DataContainer<Root>.Data.gameData.record.setting.isMusicOn;
	}

	void ToggleSoundButton()
	{
		soundToggle.IsOn = DataContainer<Root>.Data.gameData.record.setting.isSoundOn;
	}
	#endregion
}
