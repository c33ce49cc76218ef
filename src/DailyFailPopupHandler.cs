/*
 * Result popup for a failed daily attempt: it shows the time just played and the saved best time
 * for that daily level, then closes with "Close" or "Replay".
 */
using UnityEngine;
using Data;

public class DailyFailPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase {
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	[SerializeField] tk2dTextMesh clearTimeText;
	[SerializeField] tk2dTextMesh bestTimeText;

	[SerializeField] ParticleSystem enterEffect;

	float clearTime;
	float bestTime;

	public void DoDataExchange() {
	}
	
	#region IPopupWnd implementation
	public void OnEnterPopup(object param) {
		BMSoundHelper.StopBGM();
		BMSoundHelper.Play("popup_in");
		BMSoundHelper.Play("popup_fail");

		enterEffect.Play();
		
		// param is expected as [float time, Level]; the Level's pack and level numbers index the
		// saved daily data.
		if(param != null && param is object[]) {
			object[] data = (object[])param;
			PriveLio.Diagnostics.Debugger.Assert(data.Length == 2);
			clearTime = (float)data[0];
			Level playedLevel = (Level)data[1];
			Data.Level mLevel = DataContainer<Root>.Data.dailyPacks[playedLevel.PackNumber].levels[playedLevel.LevelNumber];
			bestTime = mLevel.record.bestTime;
			
			clearTimeText.text = CommonFunc.FloatToTimeFormat(clearTime);

			// A best time counts only once the level has been cleared, so a zero clear count shows
			// "--" instead of a formatted zero.
			if(mLevel.record.clearCount > 0){
				bestTimeText.text = CommonFunc.FloatToTimeFormat(bestTime);
			}else {
				bestTimeText.text = "--";
			}
		}
	}

	public void OnLeavePopup () {
		BMSoundHelper.Play("popup_out");
	}
	#endregion
	
	void OnEscape() {
		Scene.ClosePopup("DailyFailPopup", "Close");
	}
	
	void OnClickClose() {
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("DailyFailPopup", "Close");
	}
	
	void OnClickReplay() {
		BMSoundHelper.Play("button_common");
		Scene.ClosePopup("DailyFailPopup", "Replay");
	}
}
