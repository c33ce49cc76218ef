/*
 * Turns raw touches into board panning and pinch zoom using static state shared by every
 * TouchInfo. Init must run first: it stores the board, the pixel-to-world factors and the starting
 * scale, and reports that scale through the callback. The intended order is BeginUpdate, then
 * UpdateTouch for each touch, then EndUpdate, because EndUpdate acts only on what was appended
 * since the last clear. One finger drags the board and two fingers scale it between 1 and 2.5.
 * After each move FixPuzzleCtrlPosition bounds the board's position according to its scale.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

struct TouchInfo
{
    static int _depth = 0;
    /// <summary>
    /// Filled by UpdateTouch and cleared by BeginUpdate. Since TouchInfo is a struct, each Add
    /// stores a copy.
    /// </summary>
    public static List<TouchInfo> activeTouches = new List<TouchInfo>();

    public Touch touch;
    public Vector2 initialWorldPos;
    public Vector2 currentWorldPos;
    /// <summary>
    /// True from Began until the finger strays 0.5 world units or more from its start. Once it
    /// becomes false, it stays false for that touch.
    /// </summary>
    public bool notMoved;

    /// <summary>
    /// Finger ids of the pinch in progress, set to -1 after a pinch ends. Their initial 0,0 can
    /// never match two distinct ids, so the first two-finger frame takes the else branch.
    /// </summary>
    private static int[] zoomFingers = new int[2];
    private static bool singleFinger = false;
    private static bool isTouchOptionBtn;

    public bool IsTouchOptionBtn
    {
        get
        {
            return isTouchOptionBtn;
        }
    }

    /// <summary>
    /// offsetF moves the origin to the screen center, and scaleF converts pixels to the camera's
    /// screen-extent units.
    /// </summary>
    private static Vector2 scaleF;
    private static Vector2 offsetF;
    private static Transform board;
    private static float boardScale; // Board 的基本比例值(包含平板和手機)
    private static float pickOffsetY;
    private static Rect viewRect;
    private static Rect viewRectInner;
    private static Action<TouchInfo> onPieceMoveBegin;
    private static Action<TouchInfo> onPieceMoveDone;
    private static Action<float> onChangeScale;
    private static Action onHintPreviewOff;

    public static void Init(tk2dCamera tk2dCam, Transform t, Action<float> _onChangeScale)
    {
        board = t;

        var cam = tk2dCam.ScreenCamera;
        pickOffsetY = PriveLio.BMTool.ConvertMillimeterToWorldLength(cam, 3f); // 3mm

        onChangeScale = _onChangeScale;

        viewRect = tk2dCam.ScreenExtents;
        // For example, extents 20 wide on a 1000-pixel screen give scaleF.x 0.02, so pixel 750
        // maps to (750 - 500) * 0.02 = 5.
        scaleF.Set(viewRect.width / cam.pixelWidth, viewRect.height / cam.pixelHeight);
        offsetF.Set(-cam.pixelWidth * 0.5f, -cam.pixelHeight * 0.5f);

        if (PriveLio.BMTool.IsTablet())
        {
            boardScale = 0.9f;
        }
        else
        {
            boardScale = 1f;
        }
        // The callback is invoked at once, so _onChangeScale must not be null.
        onChangeScale(boardScale);

        _depth = 0;
    }

    public static void SetBoardSize(int size)
    {
        viewRectInner = viewRect;

        // Shrinks the rect on each side by 10 / size. For example, size 5 trims 2 units per side.
        var borderWidth = 20f / size * 0.5f;
        viewRectInner.min += new Vector2(borderWidth, borderWidth);
        viewRectInner.max -= new Vector2(borderWidth, borderWidth);
    }

    static Vector2 ToWorldPos(Vector2 pixelPos)
    {
        return new Vector2((pixelPos.x + offsetF.x) * scaleF.x, (pixelPos.y + offsetF.y) * scaleF.y);
    }

    public static void BeginUpdate()
    {
        activeTouches.Clear();
    }

    public static void EndUpdate()
    {
        var touches = activeTouches.ToArray();

        // Any touch count other than one ends the drag, so the next single touch saves a fresh
        // offset.
        if (touches.Length != 1)
        {
            singleFinger = false;
        }

        if (touches.Length == 1)
        {
            // When a single-finger drag starts, including right after a pinch, the board position
            // less the finger's offset so far is saved, so the board does not jump.
            if (!singleFinger)
            {
                singleFingerOffset = (Vector2)board.localPosition - touches[0].Offset;
                singleFinger = true;
            }

            // Only Moved frames reposition the board, which follows the finger's total
            // displacement plus the saved offset.
            if (touches[0].touch.phase == TouchPhase.Moved)
            {
                board.localPosition = touches[0].Offset + singleFingerOffset;
                FixPuzzleCtrlPosition();
            }
        }
        else if (touches.Length == 2)
        {
            // The same two ids as last frame means the pinch is continuing. Otherwise the current
            // scale is taken as the base and the ids are saved, so scaling begins on the next
            // frame.
            if (touches[0].touch.fingerId == zoomFingers[0] && touches[1].touch.fingerId == zoomFingers[1])
            {
                var start = touches[0].initialWorldPos - touches[1].initialWorldPos;
                var end = touches[0].currentWorldPos - touches[1].currentWorldPos;
                // The base scale times the ratio of current to initial finger distance, clamped to
                // 1..2.5. For example, base 1.2 with fingers spreading from 4 to 6 units gives 1.2
                // * 1.5 = 1.8.
                float pinchAmount = end.magnitude / start.magnitude;
                pinchAmount = Mathf.Clamp(boardScale * pinchAmount, 1f, 2.5f);
                board.localScale = new Vector3(pinchAmount, pinchAmount, 1f);

                // When either finger lifts, the scale reached becomes the new base and the ids
                // reset, so a new pair starts over.
                if (touches[0].touch.phase == TouchPhase.Ended || touches[1].touch.phase == TouchPhase.Ended)
                {
                    boardScale = board.localScale.x;
                    onChangeScale(boardScale);

                    zoomFingers[0] = -1;
                    zoomFingers[1] = -1;
                }
            }
            else
            {
                boardScale = board.localScale.x;
                onChangeScale(boardScale);
                zoomFingers[0] = touches[0].touch.fingerId;
                zoomFingers[1] = touches[1].touch.fingerId;
            }

            FixPuzzleCtrlPosition();
        }
    }

    private static void FixPuzzleCtrlPosition()
    {
        // At scale s the board may sit at most (s - 1) times half the view size from the view
        // center on each axis. For example, scale 1.5 on a view 20 wide allows x within center ±
        // 5, and scale 1 pins it to the center.
        Vector3 pos = board.position;
        float s = board.localScale.x - 1f;
        float x = (viewRect.width * 0.5f) * (s);
        float y = (viewRect.height * 0.5f) * (s);
        if (pos.y > (viewRect.center.y + y))
        {
            pos.y = viewRect.center.y + y;
        }
        if (pos.x > (viewRect.center.x + x))
        {
            pos.x = viewRect.center.x + x;
        }
        if (pos.y < (viewRect.center.y - y))
        {
            pos.y = viewRect.center.y - y;
        }
        if (pos.x < (viewRect.center.x - x))
        {
            pos.x = (viewRect.center.x - x);
        }
        pos.z = 0f;
        board.position = pos;
    }

    private Vector2 Offset
    {
        get
        {
            return currentWorldPos - initialWorldPos;
        }
    }

    private void ResetWorldPosToCurrent()
    {
        initialWorldPos = currentWorldPos;
    }

    static Vector2 singleFingerOffset;

    /// <summary>
    /// initialWorldPos and notMoved are set only on Began, so the same TouchInfo value has to be
    /// reused for later phases of that finger.
    /// </summary>
    public void UpdateTouch(Touch t)
    {
        touch = t;
        var phase = touch.phase;
        var pixelPos = touch.position;

        switch (phase)
        {
            case TouchPhase.Began:
                initialWorldPos = ToWorldPos(pixelPos);
                currentWorldPos = initialWorldPos;
                notMoved = true;
                break;
            // Ended updates the position but skips the movement test. Canceled matches no case, so
            // the touch is still added with its last positions.
            case TouchPhase.Ended:
                currentWorldPos = ToWorldPos(pixelPos);
                break;
            case TouchPhase.Moved:
            case TouchPhase.Stationary:
                currentWorldPos = ToWorldPos(pixelPos);
                if (notMoved)
                {
                    notMoved = (Vector2.Distance(initialWorldPos, currentWorldPos) < 0.5f);
                }
                break;
        }

        activeTouches.Add(this);
    }
}
