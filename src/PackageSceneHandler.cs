/*
 * Shows the list of level packages. On entry it starts the main music if needed, sets the
 * remove-ad button, calls Director.SetupPackages, and then either builds the list the first time
 * or refreshes the existing items. Building takes one pooled PackageItem per package, stacks them
 * downward from START_Y, places the coming-soon marker after the last one, totals earned stars and
 * sizes the scroll area. Refreshing updates each item and recomputes the total.
 */
using System.Collections.Generic;


using Data;


using UnityEngine;

public class PackageSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    #region [CONSTANT]
    const float START_Y = 5f;
    /// <summary>
    /// Negative, so each package sits lower than the one before it.
    /// </summary>
    const float ITEM_GAP_Y = -3.15f;
    #endregion

    #region [INSPECTOR-PROPERTY]

    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;
    [SerializeField] Transform packageRoot;
    [SerializeField] tk2dUIScrollableArea scrollArea;
    [SerializeField] GameObject comingSoon;
    [SerializeField] tk2dTextMesh totalStarCount;
    [SerializeField] GameObject removeAdBtn;
    #endregion

    #region [MEMBER]
    List<PackageItem> itemList = new List<PackageItem>();
    #endregion

    #region [IHandlerBase]
    public void DoDataExchange()
    {
    }
    #endregion

    #region [IGameScene]

    public void OnEnterScene(object param)
    {
        if (!BMSoundHelper.IsPlaying("bgm_main"))
        {
            BMSoundHelper.PlayBGM("bgm_main");
        }

        SwitchRemoveAdBtn(!PriveLio.Store.UncleBill.IsRich);


        Director.SetupPackages();

        // PackageItem 한번도 생성되지 않았다면 Setup을 해줌
        if (itemList.Count == 0)
        {
            // itemList stays filled between entries, so the list is built only once; refreshing
            // relies on itemList[i] matching packages[i] as built here.
            SetupPackageList();
        }
        else
        {
            //Load가 끝나고 돌아왔다면 갱신!
            UpdatePackageList();
        }
    }


    public void OnLeaveScene()
    {
    }
    #endregion

    #region [SCENE]
    private void OnEscape()
    {
        Scene.ChangeTo("MainScene");
    }
    #endregion

    #region [PACKAGE ITEM]

    void SetupPackageList()
    {

        int totalStarCnt = 0;
        int packageCount = DataContainer<Data.Root>.Data.packages.Length;
        // Half the banner height in world units shifts the whole column, coming-soon marker
        // included.
        float gapFromTop = CommonFunc.BannerHeightInWorld(cam) * 0.5f;
        for (int i = 0; i < packageCount; i++)
        {
            PackageItem item = BMPool.GetItem("PackageItem", packageRoot).GetComponent<PackageItem>();
            item.Init(i);
            // Item i sits at START_Y + gapFromTop + ITEM_GAP_Y × i. With gapFromTop 0.5, item 2
            // lands at 5 + 0.5 − 6.3 = −0.8, and the coming-soon marker takes the next slot after
            // the last package.
            item.transform.localPosition = new Vector3(0f, START_Y + gapFromTop + ITEM_GAP_Y * i, -1f);

            totalStarCnt += DataContainer<Data.Root>.Data.packages[i].EarnedStarCount;

            itemList.Add(item);
        }

        //coming soon 위치
        comingSoon.transform.localPosition = new Vector3(0f, START_Y + gapFromTop + ITEM_GAP_Y * packageCount, -1f);

        totalStarCount.text = totalStarCnt.ToString();

        CalculateScrollAreaLength();
    }

    void UpdatePackageList()
    {
        int totalStarCnt = 0;
        for (int i = 0; i < itemList.Count; i++)
        {
            itemList[i].UpdateItem();
            totalStarCnt += DataContainer<Data.Root>.Data.packages[i].EarnedStarCount;
        }
        totalStarCount.text = totalStarCnt.ToString();
    }

    void CalculateScrollAreaLength()
    {
        float margin_over_last_one = 2f;

        // content height
        scrollArea.ContentLength = Mathf.Abs(ITEM_GAP_Y * DataContainer<Data.Root>.Data.packages.Length) + margin_over_last_one;
        // Content spans one gap per package plus a 2-unit margin, so 4 packages give 12.6 + 2 =
        // 14.6, while the visible window is five gaps, 15.75 units.
        scrollArea.VisibleAreaLength = Mathf.Abs(ITEM_GAP_Y * 5f);

    }
    #endregion

    #region [UI]
    private void OnClickBack()
    {
        BMSoundHelper.Play("button_common", false);
        Scene.ChangeTo("MainScene");
    }

    void OnClickRemoveAd()
    {
        BMSoundHelper.Play("button_common", false);
        CommonFunc.RemoveAd(delegate (bool success)
        {
            SwitchRemoveAdBtn(!success);
        });
    }

    void OnClickCheat()
    {
    }

    void ClearPackages()
    {
        // 9x9
        for (int i = 0; i < DataContainer<Data.Root>.Data.packages[0].levels.Length; i++)
        {
            // Opens every level of package 0 with three stars and one more clear, saving each.
            DataContainer<Data.Root>.Data.packages[0].levels[i].record.isOpened = true;
            DataContainer<Data.Root>.Data.packages[0].levels[i].record.earnedStar = 3;
            DataContainer<Data.Root>.Data.packages[0].levels[i].record.clearCount += 1;
            DataContainer<Data.Root>.Data.packages[0].levels[i].SaveContext();
        }

        // 14x10
        for (int i = 0; i < DataContainer<Data.Root>.Data.packages[1].levels.Length; i++)
        {
            // Levels 0 to 72 of package 1 are fully cleared. At i = 73 the level is only opened
            // and saved, and the loop stops, leaving later levels untouched.
            if (i > 72) // 테스트용으로 마지막 레벨은 열어둠
            {
                DataContainer<Data.Root>.Data.packages[1].levels[i].record.isOpened = true;
                DataContainer<Data.Root>.Data.packages[1].levels[i].SaveContext();
                break;
            }
            DataContainer<Data.Root>.Data.packages[1].levels[i].record.isOpened = true;
            DataContainer<Data.Root>.Data.packages[1].levels[i].record.earnedStar = 3;
            DataContainer<Data.Root>.Data.packages[1].levels[i].record.clearCount += 1;
            DataContainer<Data.Root>.Data.packages[1].levels[i].SaveContext();
        }
    }

    void SwitchRemoveAdBtn(bool isAdOn)
    {
        // Only toggles the button; unlike the level scene, no content is moved.
        removeAdBtn.SetActive(isAdOn);
    }

    #endregion


}
