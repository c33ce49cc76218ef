/*
 * Result popup for a cleared daily puzzle. OnEnterPopup takes a two-item array of clear time and
 * Level, updates that level's saved best time and clear count, marks today's day in the current
 * month, then checks whether the whole month is cleared and opens the package popup. Fireworks, a
 * shine effect and a best-time badge play alongside; OnBeforeClosePopup stops them before the
 * buttons close with "Exit" or "Replay".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Data;

public class DailyClearPopupHandler : MonoBehaviour, IPopupWnd, IHandlerBase  {
	[SerializeField] Camera cam;
	[SerializeField] GameObject curtain;
	[SerializeField] tk2dBaseSprite pieceImage;
	[SerializeField] tk2dTextMesh clearTimeText;
	[SerializeField] tk2dTextMesh bestTimeText;
	[SerializeField] tk2dSprite bestBadge;
	[SerializeField] ParticleSystem badgeParticle;
	[SerializeField] ParticleSystem badgeParticle2;
	[SerializeField] GameObject fireWork;
	[SerializeField] ParticleSystem shineEffect;
	[SerializeField] ParticleSystem firstFirework;
	
	float clearTime;
	float bestTime;

	Level currentLevel;
	int currentPackNumber;
	int currentLevelNumber;
	
	/// <summary>
	/// Filled once in Awake from every ParticleSystem under fireWork, so StopFireWork can clear
	/// them all.
	/// </summary>
	List<ParticleSystem> fireworkParticles = new List<ParticleSystem>();

	#region IPopupWnd implementation
	 
	void Awake() {
		foreach(var p in fireWork.transform.GetComponentsInChildren<ParticleSystem>()) {
			fireworkParticles.Add(p);
		}
	}

	public void DoDataExchange() {
	}
	
	public void OnEnterPopup (object param) {
		BMSoundHelper.StopBGM();
		BMSoundHelper.Play("popup_in");
		BMSoundHelper.Play("popup_clear");
		
		Data.DailyPack pack = null;

		if(param != null && param is object[]) {
			object[] data = (object[])param;
			PriveLio.Diagnostics.Debugger.Assert(data.Length == 2);
			clearTime = (float)data[0];
			currentLevel = (Level)data[1];
			PriveLio.Diagnostics.Debugger.Assert(currentLevel != null);
			PriveLio.Diagnostics.Debugger.Assert(currentLevel.PackNumber >= 0);
			PriveLio.Diagnostics.Debugger.Assert(currentLevel.LevelNumber >= 0);
			currentPackNumber = currentLevel.PackNumber;
			currentLevelNumber = currentLevel.LevelNumber;
		
			pack = DataContainer<Root>.Data.dailyPacks[currentPackNumber];
			
			pack.SaveContext();
			
			Data.Level level = pack.levels[currentLevelNumber];
			bestTime = level.record.bestTime;
		
			clearTimeText.text = CommonFunc.FloatToTimeFormat(clearTime);
			
			pieceImage.SetSprite("DAILY" + currentLevel.PackNumber + "/" + currentLevel.LevelNumber);
			
			bool newBest = false;
			
			//인게임에서 새로온 달력은 default가 1월 달력이다. 근데 일별로 해금해야되서 daily_clear화면은 더이상 이전 월로 가지 않는다. 기록은 할 수 있지만 표시할 필요가 없다
			bestBadge.gameObject.SetActive(false);
			
			// A stored best of 0 means no earlier record, so any time wins; the record keeps whole
			// seconds only, e.g. a clear of 83.7 is saved as 83 while bestTime keeps 83.7 for the
			// label.
			if(bestTime == 0 || clearTime < bestTime) {
				newBest = true;
				bestTime = clearTime;
				level.record.bestTime = (int)clearTime;
				level.SaveContext();
			}
			
			bestTimeText.text = CommonFunc.FloatToTimeFormat(bestTime);
		
			//Play Fireworks;
			PlayFireWork();

			//update daily level record
			level.record.clearCount++;
			// The clear count rises on every clear, best or not; ShowMonthCompletePopup treats any
			// level with a nonzero count as done.
			level.SaveContext();
			
			//only daily mode
			if(CommonFunc.GetCurrentDailyMonth() == currentLevel.PackNumber) {
				//today check
				if(CommonFunc.Today.Day - 1 == currentLevel.LevelNumber) {
					// Day 1 maps to level 0, so only the level matching today in the current daily
					// month is flagged as cleared on its day.
					pack.SetClearOnDay(currentLevelNumber, true);
				}
			}
			
			//animation after update base data
			if (newBest) {
				AnimateBestBadge();
			}

			shineEffect.Play();
		}

		ShowMonthCompletePopup(pack, CommonFunc.GetDaysInDailyMonth(currentPackNumber));

		//clear saved game if was saed game mode
		if (DataContainer<Root>.Data.gameData.record.isSaveGameDaily) {
			DataContainer<Root>.Data.gameData.DeleteSavedGame();
		}
	}


	/// <summary>
	/// The badge starts transparent at five times its size and tweens back to scale 1 and full
	/// alpha together over 0.2 s; it is activated when the sequence starts, and the sound and both
	/// particle bursts fire when it completes.
	/// </summary>
	void AnimateBestBadge() {
		var color = bestBadge.color;
		var endColor = bestBadge.color;
		color.a = 0f;
		endColor.a = 1f;
		bestBadge.color = color;
		bestBadge.scale = new Vector3(5,5,1);

		SequenceParms parms = new SequenceParms();
		parms.OnStart(delegate() {
			bestBadge.gameObject.SetActive(true);
		});
		parms.OnComplete(delegate(){
			BMSoundHelper.Play("best_time");
			badgeParticle.Play();
			badgeParticle2.Play();
		});
		Sequence seq = new Sequence(parms);
		seq.Insert(0, HOTween.To(bestBadge, 0.2f, new TweenParms().Prop("scale", new Vector3(1,1,1)).Ease(EaseType.EaseInCubic)));
		seq.Insert(0, HOTween.To(bestBadge, 0.2f, new TweenParms().Prop("color", endColor)));

		seq.Play();
	}

	/// <summary>
	/// Runs at most once per pack because a completed pack returns at once. Days past the pack's
	/// level array are ignored, so with dayCount 31 and 30 levels only those 30 are checked.
	/// </summary>
	void ShowMonthCompletePopup(Data.DailyPack pack, int dayCount) {
		if(pack.record.isCompleted)
			return;
		
		bool monthComplete = true;
		for(int i=0 ;i<dayCount; i ++) {
			if(i >= pack.levels.Length)
				break;
			
			if(pack.levels[i].record.clearCount == 0) {
				monthComplete = false;
				break;
			}
		}
		
		if(monthComplete) {
			pack.record.isCompleted = true;
			pack.SaveContext();

			Scene.ShowPopup("DailyPackageClearPopup");
		}
	}

	public void OnLeavePopup () {
		BMSoundHelper.Play("popup_out");
	}
	#endregion

	bool isPlayingFireSound;

	void PlayFireWork() {
		fireWork.SetActive(true);
		StartCoroutine("CoPlayFireWorkSound");
	}

	/// <summary>
	/// Polls firstFirework once per particle lifetime and plays a sound whenever its particle count
	/// rose since the last poll; the loop ends once fireWork is deactivated.
	/// </summary>
	IEnumerator CoPlayFireWorkSound() {
		int particleCount = 0;
		int newParticleCount = 0;
		while(fireWork.activeSelf) {
			newParticleCount = firstFirework.particleCount;
			if(newParticleCount > particleCount) {
				BMSoundHelper.Play("clear_fireworks");
			}
			particleCount = newParticleCount;
			yield return new WaitForSeconds(firstFirework.startLifetime);
		}
	}

	void StopFireWork() {
		// Stopping by name works because PlayFireWork started the coroutine with the same string.
		StopCoroutine("CoPlayFireWorkSound");
		for(int i=0 ; i<fireworkParticles.Count ;++i) {
			fireworkParticles[i].Clear();
		}
		fireWork.SetActive(false);
	}

	void OnBeforeClosePopup() {
		StopFireWork();
		shineEffect.Clear();
		shineEffect.Stop();		
	}

	void OnClickClose() {
		BMSoundHelper.Play("button_common");
		OnBeforeClosePopup();
		Scene.ClosePopup("DailyClearPopup", "Exit");
	}
	 
	void OnClickReplay() {
		BMSoundHelper.Play("button_common");
		OnBeforeClosePopup();
		Scene.ClosePopup("DailyClearPopup", "Replay");
	}
}
