/*
 * Shows one tile of the daily grid. SetData binds it to a level of a daily pack, shows the piece
 * image when the level is open or cleared and a lock otherwise, and clears the highlight that
 * SelectPiece and UnselectPiece toggle.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;


using UnityEngine;
using UnityEngine.UI;
//BEGIN USER CODE DIRECTIVES
//END USER CODE DIRECTIVES

public class DailyPiece : BMRecycler
{
    [SerializeField]
    private GameObject highlight;

    [SerializeField]
    private tk2dSprite pieceImage;

    [SerializeField]
    private tk2dSprite lockImage;

    private int packNum;
    private int lvNum;

    private Data.Level level;

    public void SetData(int _packNum, int _levelNum, bool needClear)
    {
        Debugger.Assert(_packNum >= 0 && _packNum < DataContainer<Data.Root>.Data.dailyPacks.Length);
        Debugger.Assert(_levelNum >= 0 && _levelNum < DataContainer<Data.Root>.Data.dailyPacks[_packNum].levels.Length);

        this.packNum = _packNum;
        this.lvNum = _levelNum;
        this.level = DataContainer<Data.Root>.Data.dailyPacks[_packNum].levels[_levelNum];

        // With needClear the image shows only after at least one clear; without it the image
        // always shows.
        bool needClearOK = false;

        if(needClear) {
            needClearOK = level.record.clearCount > 0;
        } else {
            needClearOK = true;
        }

        // Wrapping here affects only the sprite name; the level lookup above used the unwrapped
        // index.
        _packNum %= 23;

        // The sprite name joins pack and level, so pack 2 level 5 gives DAILY2/5.
        pieceImage.SetSprite("DAILY" + _packNum + "/" + _levelNum);

        pieceImage.gameObject.SetActive(needClearOK);
        lockImage.gameObject.SetActive(!needClearOK);

        highlight.gameObject.SetActive(false);
    }

    public void SelectPiece()
    {
        highlight.SetActive(true);
    }

    public void UnselectPiece()
    {
        highlight.SetActive(false);
    }
}
