/*
 * Shows one pack in the pack list and opens it when clicked. Init caches the pack's data and
 * title, and UpdateItem rereads the last level and lock flag; both end in SetupItemByState, which
 * switches between a locked view showing the stars needed and an open view showing stars and
 * completion. Clicking a locked pack that needs more stars than the player has earned opens a lock
 * popup, whose confirmation buys the pack. Any other pack builds its level meshes and then moves
 * to the level scene at its last level.
 */
using UnityEngine;


using PriveLio.Diagnostics;


public class PackageItem : BMRecycler {

  [SerializeField] private tk2dTextMesh title;

  [SerializeField] private GameObject starCountRoot;
  [SerializeField] private tk2dTextMesh starCount;
  
  [SerializeField] private GameObject unlockCondition;
  [SerializeField] private tk2dTextMesh unlockConditionText;

  [SerializeField] private GameObject completeState;
  [SerializeField] private tk2dTextMesh completeStateText;

  [SerializeField] private GameObject locked;
  [SerializeField] private GameObject mask;
  [SerializeField] private GameObject blocker;

  [SerializeField] private GameObject badge;

  /// <summary>
  /// Stays -1 until Init runs; OnClickPackage asserts that it has been set.
  /// </summary>
  private int packNum = -1;
  private int lastLevelNum = 0;

  private Data.Package pack;
  
  public PackageItem() {
  }

  public void Init(int _packNum) {
    Debugger.Assert(_packNum >= 0);

    packNum = _packNum;
    pack = DataContainer<Data.Root>.Data.packages[_packNum];
    lastLevelNum = pack.record.lastLevelIndex;

    title.text = pack.display;
    
    SetupItemByState( pack.record.isLocked );
  }

  public void UpdateItem() {
    Debugger.Assert(packNum >= 0);

    Data.Package pack = DataContainer<Data.Root>.Data.packages[packNum];
    lastLevelNum = pack.record.lastLevelIndex;

    SetupItemByState( pack.record.isLocked );
  }

  private void SetupItemByState(bool isLocked) {
    Debugger.Assert(pack != null);

    // The badge appears only for an unlocked pack that needs stars and has never been entered.
    badge.SetActive( pack.needStarCount > 0 && ! isLocked && ! pack.record.hasEntered );

    blocker.SetActive( isLocked );

    locked.SetActive( isLocked );

    starCountRoot.SetActive ( ! isLocked );

    unlockCondition.SetActive( isLocked );

    completeState.SetActive ( ! isLocked );

    if(isLocked) {
      unlockConditionText.text = string.Format("{0} to unlock", pack.needStarCount);
    } else {
      // {0:0%} multiplies by 100 and rounds, so 12 of 40 levels cleared gives 0.3, shown as "30%
      // completed".
      double percent = pack.ClearedLevelCount / (double) pack.levels.Length;
      completeStateText.text = string.Format("{0:0%} completed", percent);
    }

    starCount.text = string.Format("{0}/{1}", pack.EarnedStarCount, pack.TotalStarCount);
  }

  private void OnClickPackage() {
    Debugger.Assert(pack != null);
    Debugger.Assert(packNum >= 0);
    Debugger.Assert(lastLevelNum >= 0);

    BMSoundHelper.Play("button_common");

    if(pack.needStarCount > 0 && pack.record.isLocked) {
      if( DataContainer<Data.Root>.Data.TotalStarCount < pack.needStarCount) {
        // Needing 50 stars with 32 earned passes 18 to the popup.
        int missingStarCount = pack.needStarCount - DataContainer<Data.Root>.Data.TotalStarCount;

        Scene.ShowPopup("PackageLockPopup", missingStarCount, OnCloseLockPopup);
      } else {
      }
    } else {

      // The entry is marked and saved in the callback, after the meshes are built and just before
      // the scene changes.
      Director.BuildLevelMeshDic(packNum, 
        () => {
          pack.record.hasEntered = true;
          pack.SaveContext();

          Scene.ChangeTo("LevelScene", packNum, lastLevelNum);
        }
      );
    }
  }

  /// <summary>
  /// The popup result arrives as a boxed bool; after a successful purchase the packages are rebuilt
  /// and the scene's list is refreshed.
  /// </summary>
  private void OnCloseLockPopup(object obj) {
    bool confirmed = (bool) obj;

    if(confirmed) {

      CommonFunc.PurchasePackage(packNum, (bool success) => {
        if(success) {
          Director.SetupPackages();
          Scene.SendMessage<PackageSceneHandler>("UpdatePackageList", null);
        }
      } );
    } 
  }
}
