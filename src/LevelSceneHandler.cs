/*
 * Drives the level-select screen for one package. OnEnterScene expects an object[] holding the
 * package index and the last played level. It loads that package from the shared data root,
 * unlocks the level after the last one if that one was cleared, shows the star total over every
 * package, and builds the pager on the page holding the last level. The scroll page then calls
 * OnChangedPage, OnUpdatePage and OnUpdateLevel, which keep the arrow buttons, the "n/m" page text
 * and each level slot in step. Arrow clicks start a page move and raise a blocker that
 * OnCompleteSwipe drops again.
 */
using PriveLio.Diagnostics;

using Data;

using UnityEngine;

public class LevelSceneHandler : MonoBehaviour, IScrollPage, IScrollLevel, IHandlerBase, IGameScene
{
    #region [INSPECTOR-PROPERTY]
    [SerializeField] Camera cam;
    [SerializeField] GameObject curtain;
    [SerializeField] tk2dTextMesh packageNameText;
    [SerializeField] tk2dTextMesh totalStarCount;
    [SerializeField] tk2dUIScrollPage pager;
    [SerializeField] tk2dTextMesh pageCountText;
    [SerializeField] GameObject levelContents;
    [SerializeField] GameObject removeAdBtn;
    [SerializeField] GameObject rightBtn;
    [SerializeField] GameObject leftBtn;
    [SerializeField] GameObject blocker;
    #endregion

    #region [MEMBER]
    Package currentPack;
    #endregion

    #region [PROPERTY]
    int currentPackIndex;
    int currentPageIndex;
    int lastLevel;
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

        if (param != null && param is object[])
        {
            object[] objs = (object[])param;

            Debugger.Assert(objs.Length == 2);
            // Both casts unbox, so each element must be a boxed int or the cast throws.
            currentPackIndex = (int)objs[0];
            lastLevel = (int)objs[1];

            Debugger.Assert(currentPackIndex >= 0);
            Debugger.Assert(lastLevel >= 0);

            currentPack = DataContainer<Data.Root>.Data.packages[currentPackIndex];

            Debugger.Assert(currentPack != null);

            //잠금레벨 완료 처리
            int nextLevel = lastLevel + 1 < currentPack.levels.Length ? lastLevel + 1 : 0;

            // The next level wraps to 0 after the last one: with 20 levels, lastLevel 19 gives
            // nextLevel 0 and lastLevel 5 gives 6. It is unlocked and saved only when the last
            // level has been cleared at least once and the next one is still locked, so a replay
            // saves nothing.
            if (currentPack.levels[lastLevel].record.clearCount > 0 &&
                !currentPack.levels[nextLevel].record.isOpened)
            {
                currentPack.levels[nextLevel].record.isOpened = true;
                currentPack.levels[nextLevel].SaveContext();
            }

            //총 별 개수 표시
            int packageCount = DataContainer<Data.Root>.Data.packages.Length;
            int totalStarCnt = 0;
            for (int k = 0; k < packageCount; k++)
            {
                // Sums earned stars across all packages, not just the current one.
                totalStarCnt += DataContainer<Data.Root>.Data.packages[k].EarnedStarCount;
            }
            totalStarCount.text = totalStarCnt.ToString();


            packageNameText.text = currentPack.display;
        }
        else
        {
            Debugger.Assert(param != null, "LevelScene.OnEnterScene - param is null");
            Debugger.Assert(param is object[], "LevelScene.OnEnterScene - param is not object[]");
        }

        // Runs after both branches and uses the lastLevel field.
        SetupPager(lastLevel);
        SwitchUIWithAd(!PriveLio.Store.UncleBill.IsRich);


    }


    public void OnLeaveScene()
    {
    }
    #endregion

    #region [SCENE]
    private void OnEscape()
    {
        Scene.ChangeTo("PackageScene");
    }
    #endregion

    #region [PAGE SYSTEM]

    private void SetupPager(int lastLevel)
    {
        Debugger.Assert(currentPack != null);
        Debugger.Assert(currentPack.levels != null);
        Debugger.Assert(lastLevel < currentPack.levels.Length);

        blocker.SetActive(false);

        int levelCount = currentPack.levels.Length;
        // A page holds packageWidth × packageHeight slots. With 20 levels and 3 × 4 = 12 slots,
        // pageCount is 1 with 8 left over, so PageCount becomes 2, and lastLevel 13 lands on page
        // 13 / 12 = 1.
        int pageCount = levelCount / (pager.packageWidth * pager.packageHeight);
        int lastPageLevelCount = levelCount % (pager.packageWidth * pager.packageHeight);

        pager.PageCount = lastPageLevelCount > 0 ? pageCount + 1 : pageCount;

        int currentPageIndex = lastLevel / (pager.packageWidth * pager.packageHeight);

        // got error if use true at param willAnimate in Unity 4.6.4f1  
        pager.ChangePage(currentPageIndex, false);

        SetPageButton(currentPageIndex);
        SetPageCount(currentPageIndex + 1, pager.PageCount);

    }


    public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        currentPageIndex = pageIndex;
        SetPageButton(pageIndex);
        SetPageCount(pageIndex + 1, pager.PageCount);
    }


    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        SetPageCount(pageIndex + 1, pager.PageCount);
    }


    public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
    {
        // Slots past the last level, such as the empty tail of the final page, are disabled; as an
        // out parameter, enable must be assigned on both paths.
        if (levelIndex >= currentPack.levels.Length)
        {
            enable = false;
            return;
        }

        enable = true;

        LevelItem item = level.GetComponent<LevelItem>();
        item.SetData(currentPackIndex, levelIndex);
    }


    private void SetPageCount(int current, int total)
    {
        pageCountText.text = string.Format("{0}/{1}", current, total);
    }


    private void SetPageButton(int pageIndex)
    {
        // The right arrow is hidden on the last page and the left arrow on the first, so a
        // single-page package shows neither.
        rightBtn.SetActive(pageIndex != pager.PageCount - 1);
        leftBtn.SetActive(pageIndex != 0);
    }


    private void OnClickBack()
    {
        BMSoundHelper.Play("button_common", false);
        Scene.ChangeTo("PackageScene");
    }


    private void OnClickRemoveAd()
    {
        BMSoundHelper.Play("button_common", false);
        CommonFunc.RemoveAd(delegate(bool success)
        {
            // A successful purchase passes false, which hides the remove-ad button and moves the
            // level contents down.
            SwitchUIWithAd(!success);
        });
    }


    private void OnClickCheat()
    {
    }




    void OnCompleteSwipe()
    {
        blocker.SetActive(false);
    }


    // 클릭으로 페이지 넘기기
    void OnClickRight(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_common", false);
        pager.GoToNextPage();
        // The blocker stays up during the page move and is turned off again by OnCompleteSwipe.
        blocker.SetActive(true);
    }


    // 클릭으로 페이지 넘기기
    void OnClickLeft(tk2dUIItem item)
    {
        BMSoundHelper.Play("button_common", false);
        pager.GoToPrevPage();
        blocker.SetActive(true);
    }

    #endregion


    #region [COMMON FUNC]

    void SwitchUIWithAd(bool isAdOn)
    {
        removeAdBtn.SetActive(isAdOn);

        // With ads the contents sit at the local origin; without them they are lowered 0.6 units.
        if (isAdOn)
        {
            levelContents.transform.localPosition = Vector3.zero;
        }
        else
        {
            levelContents.transform.localPosition = new Vector3(0f, -0.6f, 0f);
        }
    }


    void ClearCurrentPackage()
    {
        // Marks every level except the last as opened, with three stars and one more clear, saving
        // each level's record as it goes.
        for (int i = 0; i < DataContainer<Data.Root>.Data.packages[currentPackIndex].levels.Length - 1; i++)
        {
            DataContainer<Data.Root>.Data.packages[currentPackIndex].levels[i].record.isOpened = true;
            DataContainer<Data.Root>.Data.packages[currentPackIndex].levels[i].record.earnedStar = 3;
            DataContainer<Data.Root>.Data.packages[currentPackIndex].levels[i].record.clearCount += 1;

            DataContainer<Data.Root>.Data.packages[currentPackIndex].levels[i].SaveContext();
        }
    }
    #endregion


}
