/*
 * Shows one level of a regular pack as a selectable cell and starts that level when it is tapped.
 * SetData must run first: it reads the level's record, shows the 1-based number and thumbnail, and
 * grays out and disables a locked level. Best time and stars appear only for opened, cleared
 * levels. On a click, a locked level is ignored; otherwise a sound plays and PlayScene loads with
 * the stored pack and level.
 */
using UnityEngine;

public class LevelItem : MonoBehaviour {
	
	[SerializeField] private tk2dTextMesh levelIndex;
	[SerializeField] private tk2dTextMesh bestTime;
	[SerializeField] private MeshFilter thumb;
	[SerializeField] private MeshRenderer thumbRend;
	[SerializeField] private tk2dSprite star1;
	[SerializeField] private tk2dSprite star2;
	[SerializeField] private tk2dSprite star3;
	[SerializeField] private GameObject mask;
	[SerializeField] private Material normalMaterial;
	[SerializeField] private Material grayMaterial;
	[SerializeField] private tk2dUIItem uiItem;

	private int packNum;
	private int levelNum;
	private bool isOpened;
	private bool isCleared;

	public void SetData (int _packNum, int _levelNum) {
		PriveLio.Diagnostics.Debugger.Assert (_packNum >= 0);
		PriveLio.Diagnostics.Debugger.Assert (_levelNum >= 0);

		mask.SetActive (false);

		Data.Level level = DataContainer<Data.Root>.Data.packages [_packNum].levels [_levelNum];

		packNum = _packNum;
		levelNum = _levelNum;
		levelIndex.text = (_levelNum+1).ToString ();

		// Thumbnails are looked up by pack and level, so pack 1 level 4 uses lv_thumb_1_4.
		string thumbString = "lv_thumb_" + _packNum + "_" + _levelNum;
		thumb.mesh = Director.levelMeshes [thumbString];

		isOpened = level.record.isOpened;
		isCleared = level.record.clearCount > 0;


		if (isOpened)
		{
			levelIndex.color = new Color32 (166, 126, 69, 255);
			thumbRend.material = normalMaterial;
		}
		else
		{
			levelIndex.color = new Color32 (150, 148, 146, 255);
			thumbRend.material = grayMaterial;
		}

		// Disabling the collider keeps a locked level from taking clicks.
		this.GetComponent<BoxCollider> ().enabled = isOpened;

		if (isOpened && isCleared) {
			SetBestTime (level.record.bestTime);
			SetStars (level.record.earnedStar);

			SetItemByOpened (true);
		} else {
			SetItemByOpened (false);
		}
	}

	/// <summary>
	/// The parameter shadows the field and sets whether time and stars are visible; SetData passes
	/// true only for cleared levels.
	/// </summary>
	private void SetItemByOpened (bool isOpened)
	{
		bestTime.gameObject.SetActive (isOpened);
		star3.gameObject.SetActive(isOpened);
		star2.gameObject.SetActive(isOpened);
		star1.gameObject.SetActive(isOpened);
	}

	private void SetBestTime(float _time)
	{
		// A recorded time of 0 shows a blank placeholder instead of a formatted time.
		if (_time == 0)
			bestTime.text = "Best _ _ : _ _";
		else
			bestTime.text = "Best " + CommonFunc.FloatToTimeFormat (_time);


	}

	/// <summary>
	/// Stars fill from star1 upward: 2 lights star1 and star2 and dims star3; any count other than
	/// 1 to 3 dims all three.
	/// </summary>
	private void SetStars(int count)
	{
		string normalStar = "top_star_n";
		string disableStar = "top_star_d";

		PriveLio.Diagnostics.Debugger.Assert (count >= 0 && count <= 3);

		if (count == 3) {
			star3.SetSprite (normalStar);
			star2.SetSprite (normalStar);
			star1.SetSprite (normalStar);
		}else if (count == 2) {
			star3.SetSprite (disableStar);
			star2.SetSprite (normalStar);
			star1.SetSprite (normalStar);
		}else if (count == 1) {
			star3.SetSprite (disableStar);
			star2.SetSprite (disableStar);
			star1.SetSprite (normalStar);
		} else {
			star3.SetSprite (disableStar);
			star2.SetSprite (disableStar);
			star1.SetSprite (disableStar);
		}


	}

	private void OnClickLevelItem()
	{
		PriveLio.Diagnostics.Debugger.Assert (packNum >= 0);
		PriveLio.Diagnostics.Debugger.Assert (levelNum >= 0);

		// Checked again here, in addition to the disabled collider.
		if (isOpened == false)
			return;

		BMSoundHelper.Play ("button_common");

		Scene.ChangeTo ("PlayScene", packNum, levelNum);
	}
}
