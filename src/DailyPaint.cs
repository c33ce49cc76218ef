/*
 * Lays out a 6×5 grid of daily puzzle pieces for one page and shows a badge when the page is
 * finished. SetData builds the 30 pooled DailyPiece objects on the first call and rebinds the same
 * pieces on later calls, then SwitchCompleteBadge checks the levels' clear counts. SelectPiece and
 * UnselectPiece toggle the highlight of one piece by its day index.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;

using System.Collections.Generic;
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
//BEGIN USER CODE DIRECTIVES
//END USER CODE DIRECTIVES

public class DailyPaint : BMRecycler
{
    [SerializeField]
    private Transform imageRoot;

    [SerializeField]
    private GameObject badge;

    private const int X_COUNT = 6;
    private const int Y_COUNT = 5;
    private const float PIECE_OFFSET = 1.1584f;
    private Vector3 START_POS = new Vector3(-2.9f, 2.27f, 0.0f);

    private List<DailyPiece> pieceList = new List<DailyPiece>();

    /// <summary>
    /// The month length is read from the page index before it is wrapped, so page 25 keeps its own
    /// month length but uses pack 2.
    /// </summary>
    public void SetData(int pageIndex)
    {
        int dayInMonth = CommonFunc.GetDaysInDailyMonth(pageIndex);

        pageIndex %= 23;

        if(pieceList.Count == 0) {
            for(int i = 0; i < 30; i++) {
                DailyPiece dp = BMPool.GetItem("DailyPiece", imageRoot).GetComponent<DailyPiece>();

                // Piece i sits in column i % 6 and row i / 6; for i = 7 that gives x = -2.9 +
                // 1.1584 = -1.7416 and y = 2.27 - 1.1584 = 1.1116.
                float x = START_POS.x + (i % X_COUNT) * PIECE_OFFSET;
                float y = START_POS.y - (i / X_COUNT) * PIECE_OFFSET;

                dp.transform.localPosition = new Vector3(x, y, -0.1f);

                // Days inside the month need a cleared level to show their image; indices beyond
                // the month are shown unlocked.
                dp.SetData(pageIndex, i, i < dayInMonth);

                pieceList.Add(dp);
            }
		} else {
            Debugger.Assert(pieceList.Count == 30);
            for(int i = 0; i < pieceList.Count; i++) {
                pieceList[i].SetData(pageIndex, i, i < dayInMonth);
            }
		}

        SwitchCompleteBadge(pageIndex, dayInMonth);
    }

    /// <summary>
    /// The badge is on only if each of the first dayCount levels, capped at the pack's level count,
    /// has been cleared at least once; with dayCount 0 it is on.
    /// </summary>
    private void SwitchCompleteBadge(int pageIndex, int dayCount)
    {
        Data.DailyPack pack = DataContainer<Data.Root>.Data.dailyPacks[pageIndex];
        bool isCompleted = true;

        for(int i = 0; i < dayCount; i++) {
            if(i >= pack.levels.Length) {
                break;
            }

            Data.Level lv = pack.levels[i];

            if(lv.record.clearCount == 0) {
                isCompleted = false;
                break;
            }
        }

        badge.SetActive(isCompleted);
    }

    public void SelectPiece(int day)
    {
        Debugger.Assert(pieceList.Count > 0, "DailyPaint.SelectPiece - pieceList.Count is 0");
        Debugger.Assert(day < pieceList.Count, "DailyPaint.SelectPiece - day < pieceList.Count");

        pieceList[day].SelectPiece();
    }

    public void UnselectPiece(int day)
    {
        Debugger.Assert(pieceList.Count > 0, "DailyPaint.SelectPiece - pieceList.Count is 0");
        Debugger.Assert(day < pieceList.Count, "DailyPaint.SelectPiece - day < pieceList.Count");

        pieceList[day].UnselectPiece();
    }
}
