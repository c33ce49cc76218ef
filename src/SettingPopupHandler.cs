/*
 * Settings popup that reads the saved Setting into its seven toggles on each show and, on each
 * toggle click, writes the new value to that Setting and saves the game data. Changes that matter
 * to running screens go out by message: the music and sound toggles refresh an open pause popup,
 * and the free-tile, timer, goal and remaining-match toggles notify PlaySceneHandler while
 * PlayScene is current. The music toggle also starts or stops the background music directly.
 */
using UnityEngine;
using Data;

public class SettingPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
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
	[SerializeField]
	tk2dUIToggleButton notiToggle;
	[SerializeField]
	tk2dUIToggleButton freeTileToggle;
	[SerializeField]
	tk2dUIToggleButton showTimeToggle;
	[SerializeField]
	tk2dUIToggleButton showGoalToggle;
	[SerializeField]
	tk2dUIToggleButton showLeftMatchToggle;
	#endregion


	#region Variables

	/// <summary>
	/// Toggle handlers use it, so OnEnterPopup must run before any of them.
	/// </summary>
	Setting setting;
	#endregion


	#region DoDataExchange

	public void DoDataExchange ()
	{

	}
	#endregion

	
	#region Interface

	public void OnEnterPopup(object param)
	{
		BMSoundHelper.Play("popup_in");

		setting = DataContainer<Root>.Data.gameData.record.setting;
		// Reloading on every show lets the toggles reflect changes made elsewhere, such as in the
		// pause popup.
		SetSettingList();
	}

	public void OnLeavePopup()
	{
		BMSoundHelper.Play("popup_out");
	}
	#endregion


	#region Setting

	void SetSettingList()
	{
		musicToggle.IsOn		= setting.isMusicOn;
		soundToggle.IsOn		= setting.isSoundOn;
		notiToggle.IsOn			= setting.isNotificationOn;
		freeTileToggle.IsOn		= setting.isFreeTileHightlightOn;
		showTimeToggle.IsOn		= setting.isShowTimeOn;
		showGoalToggle.IsOn		= setting.isShowGoalsOn;
		showLeftMatchToggle.IsOn= setting.isShowLeftMatchOn;
	}
	#endregion


	#region Events

	void OnEscape()
	{
		Scene.ClosePopup("SettingPopup");
	}

	void OnClickClose()
	{
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("SettingPopup");
	}

	void OnClickMusicToggle(tk2dUIToggleButton toggle)
	{
		BMSoundHelper.Play("button_common");

		setting.isMusicOn = toggle.IsOn;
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

		// Keeps an open pause popup's music toggle in step with this change.
		if (Scene.IsPopupOpen("PausePopup"))
		{
			Scene.SendMessage<PausePopupHandler>("ToggleMusicButton");
		}
	}

	void OnClickSoundToggle(tk2dUIToggleButton toggle)
	{
		setting.isSoundOn = toggle.IsOn;
		DataContainer<Root>.Data.gameData.SaveContext();

		BMSoundHelper.EnableSFX = toggle.IsOn;
		BMSoundHelper.Play("button_common");

		if (Scene.IsPopupOpen("PausePopup"))
		{
			Scene.SendMessage<PausePopupHandler>("ToggleSoundButton");
		}
	}	

	void OnClickNotificationToggle(tk2dUIToggleButton toggle)
	{
		BMSoundHelper.Play("button_common");

		setting.isNotificationOn = toggle.IsOn;
		DataContainer<Root>.Data.gameData.SaveContext();
	}

	void OnClickFreeTileToggle(tk2dUIToggleButton toggle)
	{
		BMSoundHelper.Play("button_common");

		setting.isFreeTileHightlightOn = toggle.IsOn;
		DataContainer<Root>.Data.gameData.SaveContext();

		// PlaySceneHandler is messaged only while PlayScene is current; in other scenes the change
		// is only saved.
		if (Scene.CurrentScene().name == "PlayScene")
		{
			Scene.SendMessage<PlaySceneHandler>("ToggleUnmatchableEffect");
		}
	}

	void OnClickShowTimeToggle(tk2dUIToggleButton toggle)
	{
		BMSoundHelper.Play("button_common");

		setting.isShowTimeOn = toggle.IsOn;
		DataContainer<Root>.Data.gameData.SaveContext();

		if (Scene.CurrentScene().name == "PlayScene")
		{
			Scene.SendMessage<PlaySceneHandler>("ToggleTimer");
		}
	}	

	void OnClickShowGoalToggle(tk2dUIToggleButton toggle)
	{
		BMSoundHelper.Play("button_common");

		setting.isShowGoalsOn = toggle.IsOn;
		DataContainer<Root>.Data.gameData.SaveContext();

		if (Scene.CurrentScene().name == "PlayScene")
		{
			Scene.SendMessage<PlaySceneHandler>("ToggleGoal");
		}
	}

	void OnClickShowLeftMatchToggle(tk2dUIToggleButton toggle)
	{
		BMSoundHelper.Play("button_common");

		setting.isShowLeftMatchOn = toggle.IsOn;
		DataContainer<Root>.Data.gameData.SaveContext();

		if (Scene.CurrentScene().name == "PlayScene")
		{
			Scene.SendMessage<PlaySceneHandler>("ToggleLeftTile");
		}
	}

	void OnClickResetBoard()
	{
		BMSoundHelper.Play("button_common");
	}

	void OnClickRestore()
	{
		BMSoundHelper.Play("button_common");

		CommonFunc.RestorePurchase();
	}
	#endregion
}
