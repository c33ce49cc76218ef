/*
 * Builds and animates the on-screen board for a mahjong solitaire game and turns player taps into
 * moves on a Mahjong model. OnSetup takes the model, gets a pooled TileUI for each Tile and places
 * it by grid position and layer. It then centres and zooms the camera on the remaining tiles and
 * starts either the slide-in animation or the play timer. Taps pass through OnClickTile, which
 * selects tiles or calls Match. The public On... callbacks find the TileUI by its Pos and animate
 * it. The flags isShuffleOn, isEnterAnimationOn and isHintOn block input while animations run, and
 * Reset undoes OnSetup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PriveLio;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using Alpha.CameraExtention;
using Data;

public class UIController : MonoBehaviour, IMahjongInterface
{
    #region CONSTANTS

    /// <summary>
    /// World units per grid step: InitTiles multiplies a tile's grid offset from the board centre
    /// by these values.
    /// </summary>
    private const float TILE_GAP_X = .75f;
    private const float TILE_GAP_Y = 1.05f;
    /// <summary>
    /// Offset added once per layer, so each higher layer moves left (negative x) and up.
    /// </summary>
    private const float SHADOW_GAP_X = -.15f;
    private const float SHADOW_GAP_Y = .24f;
    /// <summary>
    /// Base z from which InitTiles subtracts a depth term, so higher layers, larger grid x and
    /// smaller grid y end up with lower z.
    /// </summary>
    private const float START_Z = 2f;
    private const int MAX_TILE_LENGTH = 7;
    /// <summary>
    /// Board extents that fit at zoom 1; GetXZoomFactor and GetYZoomFactor divide these by the
    /// measured board length.
    /// </summary>
    private const float MAX_BOARD_SIZE_X = 9f;
    private const float MAX_BOARD_SIZE_Y = 13f;
    /// <summary>
    /// Bounds for the camera zoom factor; GetZoomFactor clamps into this range.
    /// </summary>
    private const float MIN_ZOOM_FACTOR = .7f;
    private const float MAX_ZOOM_FACTOR = .95f;

    #endregion // CONSTANTS

    #region VARIABLES

    [SerializeField]
    private PlayOverlayHandler playOverlay;
    [SerializeField]
    private Transform boardRoot;
    [SerializeField]
    private Transform board;
    [SerializeField]
    private Transform acquireRoot;
    [SerializeField]
    private tk2dTextMesh shuffleText;
    [SerializeField]
    private GameObject tutorialTextRoot;
    [SerializeField]
    private tk2dSlicedSprite tutorialTextBg;
    [SerializeField]
    private tk2dTextMesh tutorialText;

    public tk2dCamera tk2dCam;
    public Action onGameStart;
    public Action<float> onTimeChanged;
    public Action<int> onStarCountChanged;
    public Action<int> onUpdateMatchableCount;
    public Action<bool> onGameOver;
    /// <summary>
    /// Raised by CoTimer after 60 counted seconds with no tile tap.
    /// </summary>
    public static event Action onNoInputOverOneMinute;

    private Mahjong mahjong;
    public Mahjong GetMahjong { get { return mahjong; } }
    private List<TileUI> tiles = new List<TileUI>();
    private TileUI selectedTile;
    private bool isHintOn;
    private bool isShuffleOn;
    /// <summary>
    /// Read by Hint, Shuffle, AutoZoom and OnClickTile, which return early while it is set.
    /// </summary>
    private bool isEnterAnimationOn;
    private bool onCheat;
    private bool isOnZooming;
    private bool isZoomActivate;

    /// <summary>
    /// World height from CommonFunc.BannerHeightInWorld; GetCurrentLevelCenter uses it to lift the
    /// board.
    /// </summary>
    private float bannerHeight;
    /// <summary>
    /// Board extents in board-local units, -1 until InitTiles measures them. The current pair only
    /// shrinks, in GetCurrentLevelCenter, as tiles are matched.
    /// </summary>
    private float originXLength = -1;
    private float originYLength = -1;
    private float currentXLength = -1;
    private float currentYLength = -1;

    private Vector3 boardRootOrigin;
    private int tutorialStep;
    /// <summary>
    /// Number of match animations in flight; the acquire root is shown when it rises from 0 and
    /// hidden when it falls back to 0.
    /// </summary>
    private int matchEventCount;
    /// <summary>
    /// Seconds counted by CoTimer since the last tap; reset in OnClickTile and when the timer
    /// starts.
    /// </summary>
    private int noInputSeconds;

    #endregion // VARIABLES

    #region FUNCTIONS

    void Awake()
    {
        boardRootOrigin = boardRoot.position;
    }

    void Update()
    {
    }

    public void StartCheat()
    {
    }

    /// <summary>
    /// Matches the first pair the model reports every half second until no matchable pair is left,
    /// then clears onCheat.
    /// </summary>
    private IEnumerator CoCheat()
    {
        while (mahjong.GetMatchablePairCount() > 0)
        {
            var pair = mahjong.GetMatchablePair();
            mahjong.Match(pair[0], pair[1]);

            yield return new WaitForSeconds(.5f);
        }

        onCheat = false;
    }

    /// <summary>
    /// Order matters: InitTiles fills tiles and the board lengths before GetCurrentLevelCenter
    /// reads them. GetCurrentLevelCenter may shrink the lengths before GetZoomFactor uses them.
    /// bannerHeight must be set before the centre is computed.
    /// </summary>
    public void OnSetup(Mahjong _mahjong)
    {
        Debugger.Assert(_mahjong != null);

        mahjong = _mahjong;
        isHintOn = false;
        isShuffleOn = false;

        playOverlay.EmptyAcquire();
        
        InitTiles(_mahjong.Tiles);
        bannerHeight = CommonFunc.BannerHeightInWorld(tk2dCam);

        // The negated centre of the unmatched tiles places the board's middle at the root's
        // origin.
        boardRoot.localPosition = GetCurrentLevelCenter();
        tk2dCam.ZoomFactor = GetZoomFactor();

        isZoomActivate = DataContainer<Root>.Data.gameData.record.setting.isAutoZoomOn;

        // After the tutorial is cleared, the slide-in animation starts the timer when it ends.
        // During the tutorial the timer starts at once and auto zoom stays off.
        if (DataContainer<Root>.Data.gameData.record.isTutorialClear)
        {
            tutorialTextRoot.SetActive(false);

            PlayStartAnimation();
            isZoomActivate = DataContainer<Root>.Data.gameData.record.setting.isAutoZoomOn;
        }
        else
        {
            StartTimer();
            isZoomActivate = false;
        }

        if (onGameStart != null)
        {
            onGameStart();
        }

        if (onUpdateMatchableCount != null)
            onUpdateMatchableCount(mahjong.GetMatchablePairCount());
    }

    /// <summary>
    /// Uses the smaller of the two axis ratios so the whole board fits, then clamps it. Example:
    /// lengths 12 and 10 give 9/12 = 0.75 and 13/10 = 1.3, so 0.75 is used. A zero length divides
    /// to infinity, which leaves the other axis in charge. If both are zero, the clamp yields 0.95.
    /// </summary>
    private float GetZoomFactor()
    {
        float zoomFactor = 1f;

        float zoomFactorX = GetXZoomFactor(currentXLength);
        float zoomFactorY = GetYZoomFactor(currentYLength);

        zoomFactor = zoomFactorY > zoomFactorX ? zoomFactorX : zoomFactorY;
        zoomFactor = Mathf.Clamp(zoomFactor, MIN_ZOOM_FACTOR, MAX_ZOOM_FACTOR);

        return zoomFactor;
    }

    /// <summary>
    /// Needs a non-empty list; Linq Min and Max throw on an empty sequence. TileUIs are returned to
    /// the pool only by Reset.
    /// </summary>
    private void InitTiles(List<Tile> _tiles)
    {
        Debugger.Assert(_tiles != null);

        if (tiles.Count != 0)
        {
            tiles.Clear();
        }

        float minX = _tiles.Min(t => t.Ground.x);
        float maxX = _tiles.Max(t => t.Ground.x);
        float minY = _tiles.Min(t => t.Ground.y);
        float maxY = _tiles.Max(t => t.Ground.y);

        // Centre of the grid bounds, so grid offsets are measured from the middle of the board.
        float centerX = (minX + maxX) / 2f;
        float centerY = (maxY + minY) / 2f;

        for (int i = 0; i < _tiles.Count; i++)
        {
            var tile = _tiles[i];
            // Each TileUI comes from the pool under board and reports taps to OnClickTile; Reset
            // removes the handler again.
            var tileUI = BMPool.GetItem("TileUI", board).GetComponent<TileUI>();

            tileUI.Init(tile);
            tileUI.onClickTile += OnClickTile;

            // Worked example: Ground (4,2), centre (5,3), layer 1 gives x = -1*0.75 - 0.15 = -0.9
            // and y = -1*1.05 + 0.24 = -0.81. posZ = 3 + 0.8 - 0.4 = 3.4, so z = 2 - 3.4 = -1.4.
            float posX = (tile.Ground.x - centerX) * TILE_GAP_X +
                            (((float)tile.LayerIndex) * SHADOW_GAP_X);
            float posY = (tile.Ground.y - centerY) * TILE_GAP_Y +
                            (((float)tile.LayerIndex) * SHADOW_GAP_Y);
            float posZ = (((float)tile.LayerIndex) * 3f) +
                            (tile.Ground.x * .2f) -
                            (tile.Ground.y * .2f);

            Vector3 originPos = new Vector3(posX, posY, START_Z - posZ);

            tileUI.OriginLocalPos = originPos;
            tileUI.transform.localPosition = originPos;

            tileUI.SetMatchable(tile.State == Tile.TileState.MATCHABLE);

            tiles.Add(tileUI);
        }
        
        // Extents are measured again on the placed positions, with layer offsets included, and
        // become both the original and the current board lengths.
        minX = tiles.Min(t => t.OriginLocalPos.x);
        maxX = tiles.Max(t => t.OriginLocalPos.x);
        minY = tiles.Min(t => t.OriginLocalPos.y);
        maxY = tiles.Max(t => t.OriginLocalPos.y);

        originXLength = Mathf.Abs(minX - maxX);
        originYLength = Mathf.Abs(minY - maxY);

        currentXLength = originXLength;
        currentYLength = originYLength;
    }

    /// <summary>
    /// Stops the timer, detaches and pools every TileUI, and clears the model. After this, Pause,
    /// Resume, ForceGameOver, Hint, Shuffle and AutoZoom return early.
    /// </summary>
    public void Reset()
    {
        StopTimer();

        foreach (var tile in tiles)
        {
            tile.onClickTile -= OnClickTile;
            BMPool.Abandon(tile.gameObject);
        }

        tiles.Clear();
        selectedTile = null;
        mahjong = null;
    }

    public void Pause()
    {
        if (mahjong == null)
        {
            return;
        }

        mahjong.PauseGame();
    }

    public void Resume()
    {
        if (mahjong == null)
        {
            return;
        }

        mahjong.ResumeGame();
    }

    public void ForceGameOver()
    {
        if (mahjong == null)
        {
            return;
        }

        mahjong.ForceGameOver();
    }

    /// <summary>
    /// Uses the string overload because Unity's StopCoroutine(string) only stops coroutines that
    /// were started by name.
    /// </summary>
    public void StartTimer()
    {
        StartCoroutine("CoTimer");
    }

    public void StopTimer()
    {
        StopCoroutine("CoTimer");
    }

    /// <summary>
    /// Sets each model tile's matchable flag from TileUtil.IsTileMatchable over the whole tile
    /// list.
    /// </summary>
    public void ToggleUnmatchableEffect()
    {
        bool isOnHightlight = DataContainer<Root>.Data.gameData.record.setting.isFreeTileHightlightOn;

        foreach (var tile in mahjong.Tiles)
        {
            tile.SetMatchable(TileUtil.IsTileMatchable(mahjong.Tiles, tile));
        }
    }

    private void PlayStartAnimation()
    {
        StartCoroutine(CoStartAnimation2());
    }

    /// <summary>
    /// Lifts each unmatched tile to y = 20, waits half a second, then drops tiles layer by layer
    /// from the bottom in random order within each layer.
    /// </summary>
    private IEnumerator CoStartAnimation()
    {
        int topLayer = mahjong.CurrentLevel.TopLayerIndex;

        isShuffleOn = true;

        for (int i = topLayer; i >= 0; i--)
        {
            foreach (var tileUI in tiles)
            {
                if (mahjong[tileUI.X, tileUI.Y, tileUI.Z].State ==
                    Tile.TileState.MATCHED)
                {
                    continue;
                }

                Vector3 origin = tileUI.OriginLocalPos;
                origin.y = 20f;
                tileUI.transform.localPosition = origin;
            }
        }

        yield return new WaitForSeconds(.5f);

        List<TileUI> targetTiles = new List<TileUI>();
        int waitCount = 0;

        for (int i = 0; i <= topLayer; i++)
        {
            targetTiles = tiles.FindAll(t => t.LayerIndex == i &&
                    t.gameObject.activeSelf);

            while(targetTiles.Count > 0)
            {
                var tileUI = targetTiles[UnityEngine.Random.Range(0, targetTiles.Count)];
                if (mahjong[tileUI.X, tileUI.Y, tileUI.Z].State == Tile.TileState.MATCHED)
                {
                    continue;
                }

                tileUI.PlayEnterAnim();

                // With topLayer 2, waitCount reaches 3 at the fourth tile, which gets a random
                // pause and a fall sound. The counter then restarts at 1, so later pauses come
                // every third tile.
                if (waitCount == topLayer + 1)
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.05f));
                    BMSoundHelper.Play("tile_fall");

                    waitCount = 0;
                }

                targetTiles.Remove(tileUI);
                waitCount ++;
            }
        }

        isShuffleOn = false;
        StartTimer();
    }

    /// <summary>
    /// Entry animation in use. It moves each unmatched tile 15 units to the left or right of its
    /// place and waits half a second. It then plays PlayShuffleEndAnim on each layer from the
    /// bottom, 0.2 s apart. isShuffleOn blocks input until the timer starts.
    /// </summary>
    private IEnumerator CoStartAnimation2()
    {
        int topLayer = mahjong.CurrentLevel.TopLayerIndex;
        int centerX = mahjong.CurrentLevel.CenterX;
        List<TileUI> shuffleTiles = new List<TileUI>();

        isShuffleOn = true;

        if (isHintOn)
        {
            HintOff();
        }

        for (int i = topLayer; i >= 0; i--)
        {
            foreach (var tileUI in tiles)
            {
                if (mahjong[tileUI.X, tileUI.Y, tileUI.Z].State ==
                    Tile.TileState.MATCHED)
                {
                    continue;
                }

                tileUI.transform.localPosition = GetStartAnimPos(tileUI, centerX);
            }
        }

        yield return new WaitForSeconds(.5f);

        for (int i = 0; i <= topLayer; i++)
        {
            shuffleTiles = tiles.FindAll(t => t.LayerIndex == i &&
                t.gameObject.activeSelf);

            foreach (var tileUI in shuffleTiles)
            {
                if (mahjong[tileUI.X, tileUI.Y, tileUI.Z].State ==
                    Tile.TileState.MATCHED)
                {
                    continue;
                }

                tileUI.PlayShuffleEndAnim();
            }

            if (shuffleTiles.Count > 0)
            {
                BMSoundHelper.Play("item_shuffle");
            }

            yield return new WaitForSeconds(.2f);
        }

        isShuffleOn = false;
        StartTimer();
    }

    /// <summary>
    /// Chooses the side from tile.Pos.x against the level's CenterX. Example: with centre 7, x 3
    /// goes to -15 and x 9 to +15. A tile at x 7 uses its layer's parity, so layer 1 goes to +15.
    /// The tile keeps its own y and gets z 0.
    /// </summary>
    private Vector3 GetStartAnimPos(TileUI tile, int center)
    {
        Vector3 pos = tile.Pos;
        float offset = 15f;

        Vector3 started = Vector3.zero;
        if (pos.x < center)
        {
            started.x = -offset;
        }
        else if (pos.x > center)
        {
            started.x = offset;
        }
        else
        {
            started.x = tile.LayerIndex % 2 == 0 ? -offset : offset;
        }

        started.y = tile.OriginLocalPos.y;

        return started;
    }

    private IEnumerator CoTimer()
    {
        noInputSeconds = 0;
        // Play time saved from an earlier session is taken once, then set to zero and saved again,
        // so a timer restart does not take it a second time.
        if (DataContainer<Root>.Data.gameData.record.savedPlayTime != 0)
        {
            mahjong.PlayTime = DataContainer<Root>.Data.gameData.record.savedPlayTime;
            if (onTimeChanged != null)
            {
                onTimeChanged(mahjong.PlayTime);
            }

            DataContainer<Root>.Data.gameData.record.savedPlayTime = 0;
            DataContainer<Root>.Data.gameData.SaveContext();
        }

        // Ticks once per second but counts only while the game is in PLAY, so pause time adds to
        // neither PlayTime nor noInputSeconds.
        while (true)
        {
            yield return new WaitForSeconds(1);

            if (mahjong != null && mahjong.State == Mahjong.GameState.PLAY)
            {
                mahjong.PlayTime++;
                mahjong.CurrentLevel.CheckMileStone(mahjong.PlayTime);

                if (onTimeChanged != null)
                {
                    onTimeChanged(mahjong.PlayTime);
                }

                // A minute of play with no tile tap; the event comes before the saved flag, which
                // the quest checks first.
                if (++noInputSeconds == 60 && !DataContainer<Root>.Data.gameData.record.isNoInputAchieved)
                {
                    if (onNoInputOverOneMinute != null) onNoInputOverOneMinute();
                    DataContainer<Root>.Data.gameData.record.isNoInputAchieved = true;
                    DataContainer<Root>.Data.gameData.SaveContext();
                }
            }
        }
    }
    
    public void PlayTutorial()
    {
        tutorialTextRoot.SetActive(true);

        tutorialStep = 0;

        ShowNextTutorial();
    }

    /// <summary>
    /// Called once at tutorial start and again after every finished match animation, so each match
    /// moves the tutorial on one step. Steps 0 to 3 fade new text in from alpha 0. Step 4 clears
    /// the text and fades both text and background out.
    /// </summary>
    private void ShowNextTutorial()
    {
        if (DataContainer<Root>.Data.gameData.record.isTutorialClear)
        {
            return;
        }

        // Ends any running text fade so the new fade starts from the colour set below.
        Holoville.HOTween.HOTween.Complete(tutorialText);

        string text = string.Empty;
        Color startColor = tutorialText.color;
        Color endColor = tutorialText.color;

        startColor.a = 0f;

        switch (tutorialStep)
        {
            case 0:
                text = "Tap the two same tiles\nto remove them.";
                break;
            case 1:
                text = "You can match 'Flower' tiles\nalthough they look different.";
                break;
            case 2:
                text = "You can match 'Season' tiles\nalthough they look different.";
                break;
            case 3:
                text = "Match any tile which has\nat least one unblocked side.";
                break;
            case 4:
                startColor.a = 1f;
                endColor.a = 0f;
                Holoville.HOTween.HOTween.To(tutorialTextBg, 0.3f, new TweenParms()
                    .Prop("color", endColor));
                break;
        }

        tutorialText.text = text;
        tutorialText.color = startColor;

        Holoville.HOTween.HOTween.To(tutorialText, 0.3f, new TweenParms()
            .Prop("color", endColor));

        // Steps 0, 1 and 2 also ask the model for a hinted pair to match next.
        if (tutorialStep < 3)
        {
            mahjong.Hint(true);
        }

        tutorialStep ++;
    }

    private void HideTutorial()
    {
        tutorialTextRoot.SetActive(false);
    }

    public void Hint()
    {
        if (mahjong == null)
        {
            return;
        }

        if (mahjong.State == Mahjong.GameState.PAUSE)
        {
            return;
        }

        // Only one pair exists and it is already highlighted, so there is nothing new to show.
        if (isHintOn && mahjong.GetMatchablePairCount() == 1)
        {
            return;
        }

        if (isShuffleOn)
        {
            return;
        }

        if (isEnterAnimationOn)
        {
            return;
        }

        // Old hint animations are stopped before the new request; OnUseHint sets isHintOn again
        // for the new pair.
        if (isHintOn)
        {
            HintOff();
        }

        mahjong.Hint();
        // CoShuffle makes the same call unless the shuffle is free.
        mahjong.CurrentLevel.UseBrightStar(true);
    }

    private void HintOff()
    {
        foreach (var tile in tiles)
        {
            if (tile.IsHintOn)
            {
                tile.StopHintAnim();
            }
        }

        isHintOn = false;
    }

    public void Shuffle(bool isFree = false)
    {
        if (mahjong == null)
        {
            return;
        }

        if (mahjong.State == Mahjong.GameState.PAUSE)
        {
            return;
        }

        if (isShuffleOn)
        {
            return;
        }

        if (isEnterAnimationOn)
        {
            return;
        }

        StartCoroutine(CoShuffle(isFree));
    }

    /// <summary>
    /// Runs the per-layer start animations from the top layer down, 0.2 s per non-empty layer, then
    /// waits 0.1 s. It then reshuffles the model and runs the end animations from the bottom layer
    /// up. Example: 3 non-empty layers take 0.7 s before mahjong.Shuffle. isShuffleOn blocks taps,
    /// hints and zoom throughout.
    /// </summary>
    private IEnumerator CoShuffle(bool isFree)
    {
        int topLayer = mahjong.CurrentLevel.TopLayerIndex;
        int centerX = mahjong.CurrentLevel.CenterX;
        List<TileUI> shuffleTiles = new List<TileUI>();

        isShuffleOn = true;

        if (isHintOn)
        {
            HintOff();
        }

        if (!isFree)
        {
            mahjong.CurrentLevel.UseBrightStar(true);
        }

        PlayShuffleTextSequence(topLayer + 1);

        for (int i = topLayer; i >= 0; i--)
        {
            // Only unmatched tiles move; a layer with none is skipped without the 0.2 s wait.
            shuffleTiles = tiles.FindAll(t => t.LayerIndex == i &&
                mahjong[t.X, t.Y, t.Z].State != Tile.TileState.MATCHED);

            if (shuffleTiles.Count == 0)
            {
                continue;
            }

            foreach (var tileUI in shuffleTiles)
            {
                tileUI.PlayShuffleStartAnim(centerX);
            }

            if (shuffleTiles.Count > 0)
            {
                BMSoundHelper.Play("item_shuffle");
            }

            yield return new WaitForSeconds(.2f);
        }

        yield return new WaitForSeconds(.1f);

        mahjong.Shuffle();

        // The matchable pair count changes with the new layout, so listeners are told right after
        // the model shuffles.
        if (onUpdateMatchableCount != null)
            onUpdateMatchableCount(mahjong.GetMatchablePairCount());

        for (int i = 0; i <= topLayer; i++)
        {
            shuffleTiles = tiles.FindAll(t => t.LayerIndex == i &&
                mahjong[t.X, t.Y, t.Z].State != Tile.TileState.MATCHED);

            if (shuffleTiles.Count == 0)
            {
                continue;
            }

            foreach (var tileUI in shuffleTiles)
            {
                tileUI.PlayShuffleEndAnim();
            }

            yield return new WaitForSeconds(.2f);

            if (shuffleTiles.Count > 0)
            {
                BMSoundHelper.Play("item_shuffle");
            }
        }

        isShuffleOn = false;
    }

    /// <summary>
    /// Named by shuffleText.name so the Complete call above finishes a previous run first. It fades
    /// in and scales from 0.9 to 1.2 over 0.4 s, holds for layerCount * 0.4 s, then fades out over
    /// 0.4 s. Example: 3 layers give 0.4 + 1.2 + 0.4 = 2.0 s.
    /// </summary>
    private void PlayShuffleTextSequence(int layerCount)
    {
        Holoville.HOTween.HOTween.Complete(shuffleText.name);

        Color startColor = shuffleText.color;
        Color endColor = shuffleText.color;
        startColor.a = 0;
        endColor.a = 1;

        SequenceParms parms = new SequenceParms();
        parms.Id(shuffleText.name);
        shuffleText.color = startColor;
        shuffleText.transform.localScale = new Vector3(.9f, .9f, 1f);

        parms.OnStart(delegate ()
        {
        });

        parms.OnComplete(delegate()
        {
            shuffleText.color = startColor;
            shuffleText.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
        });

        Sequence sequence = new Sequence(parms);
        // The false argument makes the target scale absolute rather than added to the current
        // scale.
        sequence.Insert(0, Holoville.HOTween.HOTween.To(shuffleText.transform,
            0.4f, new TweenParms().Prop("localScale",
                new Vector3(1.2f, 1.2f, 1), false)));
        sequence.Insert(0, Holoville.HOTween.HOTween.To(shuffleText, 0.4f, new TweenParms()
            .Prop("color", endColor)));
        sequence.AppendInterval(layerCount * .4f);
        sequence.Append(Holoville.HOTween.HOTween.To(shuffleText, 0.4f, new TweenParms()
            .Prop("color", startColor)));

        sequence.Play();
    }

    /// <summary>
    /// Saves the setting each time. Turning it on zooms at once; turning it off leaves the current
    /// zoom as it is.
    /// </summary>
    public void AutoZoom(bool isActivate)
    {
        if (mahjong == null)
        {
            return;
        }

        if (mahjong.State == Mahjong.GameState.PAUSE)
        {
            return;
        }

        if (isShuffleOn)
        {
            return;
        }

        if (isEnterAnimationOn)
        {
            return;
        }

        isZoomActivate = isActivate;

        DataContainer<Root>.Data.gameData.record.setting.isAutoZoomOn = isActivate;
        DataContainer<Root>.Data.gameData.SaveContext();

        if (isZoomActivate)
        {
            Zoom();
        }
    }

    /// <summary>
    /// isOnZooming drops calls made while a zoom runs; the completion callback clears it. Nothing
    /// happens once no matchable pair is left.
    /// </summary>
    private void Zoom()
    {
        Debugger.Assert(tk2dCam != null);

        if (isOnZooming)
        {
            return;
        }

        if (mahjong.GetMatchablePairCount() <= 0)
        {
            return;
        }

        isOnZooming = true;

        /// Zoom calculating.
        Vector3 originPos = GetCurrentLevelCenter();

        // GetCurrentLevelCenter runs first and may shrink the board lengths, so GetZoomFactor here
        // already sees the tiles that remain.
        CameraExt.ZoomCameraToPosition(tk2dCam, boardRoot, originPos,
            GetZoomFactor(), delegate()
            {
                isOnZooming = false;
            });
    }

    /// <summary>
    /// The idle counter resets on any tap, even while paused. Blocked tiles shake before the
    /// shuffle and entry checks, so they shake during those animations too.
    /// </summary>
    private void OnClickTile(TileUI tile)
    {
        Debugger.Assert(tile != null);
        Debugger.Assert(mahjong != null);
        noInputSeconds = 0;

        if (mahjong.State == Mahjong.GameState.PAUSE)
        {
            return;
        }

        if (mahjong[tile.X, tile.Y, tile.Z].State == Tile.TileState.
            UNMATCHABLE)
        {
            PlayUnSelectableTiles(tile);
            return;
        }

        if (isShuffleOn)
        {
            return;
        }

        if (isEnterAnimationOn)
        {
            return;
        }

        // Selection states: no selection selects the tile, and tapping the same tile clears it. A
        // matchable second tile is sent to Match, and a non-matching one takes over the selection.
        if (selectedTile == null)
        {
            selectedTile = tile;
            tile.Select();
        }
        else if (selectedTile == tile)
        {
            selectedTile = null;
            tile.Unselect();
        }
        else
        {
            Tile t1 = mahjong[selectedTile.X, selectedTile.Y, selectedTile.Z];
            Tile t2 = mahjong[tile.X, tile.Y, tile.Z];

            if (TileUtil.IsTwoTileMatchable(t1, t2))
            {
                BMSoundHelper.Play("tile_match");
                mahjong.Match(t1, t2);

                selectedTile.Unselect();
                selectedTile = null;
            }
            else
            {
                selectedTile.Unselect();
                selectedTile = tile;
                tile.Select();
            }
        }
    }

    /// <summary>
    /// Shakes the tapped tile together with its neighbours. Two columns two units to the left and
    /// right are checked at rows y+1, y-1 and y, with negative coordinates clamped to 0. The first
    /// unmatched tile found in each column is added. Unmatched tiles on the layer above that cover
    /// any of the tile's Bounds points are added once each.
    /// </summary>
    private void PlayUnSelectableTiles(TileUI tile)
    {
        Vector3 pos = tile.Pos;
        Vector3 leftPos = new Vector3(pos.x - 2, pos.y, pos.z);
        Vector3 rightPos = new Vector3(pos.x + 2, pos.y, pos.z);
        Vector3[] linePos = new Vector3[] { leftPos, rightPos };
        Vector3[] sidePos = new Vector3[] { Vector3.up,
                                            -Vector3.up,
                                            Vector3.zero};

        List<TileUI> shakeTiles = new List<TileUI>();
        shakeTiles.Add(tile);

        // Check top tiles.
        foreach (var p in linePos)
        {
            foreach (var sp in sidePos)
            {
                Vector3 iterPos = p + sp;

                if (iterPos.x < 0)
                {
                    iterPos.x = 0;
                }
                if (iterPos.y < 0)
                {
                    iterPos.y = 0;
                }
                if (iterPos.z < 0)
                {
                    iterPos.z = 0;
                }

                if (mahjong[(int)iterPos.x, (int)iterPos.y, (int)iterPos.z] != null &&
                    mahjong[(int)iterPos.x, (int)iterPos.y, (int)iterPos.z].State !=
                        Tile.TileState.MATCHED)
                {
                    TileUI shakeTile = GetTileByPos(iterPos);
                    if (shakeTile != null)
                    {
                        shakeTiles.Add(shakeTile);
                    }

                    break;
                }
            }
        }

        // Cehck bottom tiles.
        if (pos.z < mahjong.CurrentLevel.TopLayerIndex)
        {
            // Here pos holds grid x, grid y and layer index, which index the model directly.
            Tile self = mahjong[(int)pos.x, (int)pos.y, (int)pos.z];
            List<Tile> coveringTiles = new List<Tile>();

            foreach (var b in self.Bounds)
            {
                Tile coveringTile = mahjong.Tiles.Find(t => t.LayerIndex == self.LayerIndex + 1 &&
                    t.ContainPoint(b));

                if (coveringTile != null &&
                    coveringTile.State != Tile.TileState.MATCHED)
                {
                    TileUI shakeTile = GetTileByPos(new Vector3(coveringTile.Ground.x,
                        coveringTile.Ground.y, coveringTile.LayerIndex));

                    if (shakeTile != null &&
                        shakeTiles.Contains(shakeTile) == false)
                    {
                        shakeTiles.Add(shakeTile);
                    }
                }
            }
        }

        BMSoundHelper.Play("tile_cannot");

        foreach (var s in shakeTiles)
        {
            s.PlayNotSelectable(0.39f, 18f);
        }
    }

    /// <summary>
    /// Sets isHintOn even if a position has no TileUI; missing tiles are skipped.
    /// </summary>
    public void OnUseHint(Vector3 tilePos, Vector3 tile2Pos)
    {
        isHintOn = true;

        var tileUI1 = GetTileByPos(tilePos);
        var tileUI2 = GetTileByPos(tile2Pos);

        if (tileUI1 != null)
        {
            tileUI1.PlayHintAnim();
        }

        if (tileUI2 != null)
        {
            tileUI2.PlayHintAnim();
        }
    }

    /// <summary>
    /// Expects a TileUI at tilePos; its face is swapped to imgIndex.
    /// </summary>
    public void OnShuffle(Vector3 tilePos, int imgIndex)
    {
        var tileUI = GetTileByPos(tilePos);

        tileUI.UpdateImage(imgIndex);
    }

    public void OnStarCountChanged(int starCount)
    {
        if (onStarCountChanged != null)
        {
            onStarCountChanged(starCount);
        }
    }

    /// <summary>
    /// Updates the matchable count before the animation starts, so listeners see the new count at
    /// once.
    /// </summary>
    public void OnMatchTile(Vector3 tilePos, Vector3 tile2Pos)
    {
        if (onUpdateMatchableCount != null)
            onUpdateMatchableCount(mahjong.GetMatchablePairCount());

        StartCoroutine(CoMatchedTile(tilePos, tile2Pos));
    }

    /// <summary>
    /// Waits on the same AnimationTime constants the match sequence is built from: bump sound, then
    /// box sound and match effect, then effect off. Colliders are disabled first so the flying
    /// tiles cannot be tapped.
    /// </summary>
    private IEnumerator CoMatchedTile(Vector3 tilePos, Vector3 tile2Pos)
    {
        var tile1 = GetTileByPos(tilePos);
        var tile2 = GetTileByPos(tile2Pos);

        Debugger.Assert(tile1 != null);
        Debugger.Assert(tile2 != null);

        if (tile1.IsHintOn || tile2.IsHintOn)
        {
            HintOff();
        }

        tile1.DisableCollider();
        tile2.DisableCollider();

        Sequence matchSeq = PlayMatchEffect(tile1, tile2);
        matchSeq.Play();

        if (isZoomActivate)
        {
            Zoom();
        }

        // Overlapping matches share one acquire-root show and hide through matchEventCount.
        if (matchEventCount == 0)
        {
            playOverlay.PlayAppearAcquireRoot();
        }

        matchEventCount ++;

        yield return new WaitForSeconds(AnimationTime.TILE_BUMP_TIME);

        BMSoundHelper.Play("tile_bump");

        yield return new WaitForSeconds(AnimationTime.BUMP_WAIT_TIME);

        BMSoundHelper.Play("tile_movetobox");

        tile1.SwitchMatchEffect(true);
        tile2.SwitchMatchEffect(true);

        yield return new WaitForSeconds(AnimationTime.TILE_MOVE_TIME + 0.05f);

        tile1.SwitchMatchEffect(false);
        tile2.SwitchMatchEffect(false);

        matchEventCount --;

        if (matchEventCount == 0)
        {
            playOverlay.PlayDisappearAcquireRoot();
        }

        ShowNextTutorial();
    }

    private void PlayMatchParticle(Vector3 position)
    {
        var particle = BMPool.GetItem("BlockMatch",
            board).GetComponent<ParticleSystem>();

        particle.transform.position = position;
        particle.Play();
    }

    /// <summary>
    /// Flies both tiles along curved paths to a shared point at z = -20, midway between them. The
    /// particle plays at TILE_BUMP_TIME. When the sequence completes, the overlay animates the pair
    /// into the acquire area.
    /// </summary>
    private Sequence PlayMatchEffect(TileUI tile1, TileUI tile2)
    {
        var tile1OriginPos = tile1.transform.localPosition;
        var tile2OriginPos = tile2.transform.localPosition;
        var matchCenter = Vector3.Lerp(tile1OriginPos, tile2OriginPos, .5f);
        matchCenter.z = -20f;

        Vector3[] path1 = GetMatchPath(tile1OriginPos, matchCenter);
        Vector3[] path2 = GetMatchPath(tile2OriginPos, matchCenter);

        // Path1's length is the time scale for both tweens, so longer paths play faster; a length
        // of 2 halves both durations.
        float timeScale = GetPathLength(path1);

        // Board-local centre, then world space, then screen space, then the overlay's own space
        // for the particle.
        var center = boardRoot.TransformPoint(matchCenter);
        center = tk2dCam.ScreenCamera.WorldToScreenPoint(center);

        Vector3 particlePos = playOverlay.GetPlayOverlayPosition(center);

        SequenceParms seqParms = new SequenceParms();
        seqParms.OnComplete(delegate()
        {
            playOverlay.AnimateAcquireTiles(tile1, tile2, tk2dCam.ZoomFactor);
        });
        var sequence = new Sequence(seqParms);

        TweenParms parms1 = new TweenParms()
            .Prop("localPosition", new PlugVector3Path(path1, PathType.Curved),
                false)
            .Ease(EaseType.EaseInQuad)
            .TimeScale(timeScale);
        TweenParms parms2 = new TweenParms()
            .Prop("localPosition", new PlugVector3Path(path2, PathType.Curved),
                false)
            .Ease(EaseType.EaseInQuad)
            .TimeScale(timeScale);

        sequence.Insert(0f, Holoville.HOTween.HOTween.To(tile1.transform,
            AnimationTime.TILE_BUMP_TIME, parms1));
        sequence.Insert(0f, Holoville.HOTween.HOTween.To(tile2.transform,
            AnimationTime.TILE_BUMP_TIME, parms2));
        sequence.InsertCallback(AnimationTime.TILE_BUMP_TIME, delegate()
        {
            PlayMatchParticle(particlePos);
        });
        sequence.AppendInterval(AnimationTime.BUMP_WAIT_TIME);

        return sequence;
    }

    /// <summary>
    /// Sums the distances between consecutive points. With a two-point path this is only the
    /// distance from the waypoint to the end, since the start is not in the array.
    /// </summary>
    private float GetPathLength(Vector3[] path)
    {
        float length = 0f;

        for (int i = 0; i < path.Length - 1; i++)
        {
            length += Vector3.Distance(path[i], path[i + 1]);
        }

        return length;
    }

    /// <summary>
    /// The waypoint swings 2.25 units outward away from the centre, at half the height, already at
    /// the centre's z. The end stops one TILE_GAP_X short on the tile's own side. Example: tiles at
    /// x = -3 and 3 meet at 0. The left tile passes -5.25 and ends at -0.75 with z raised by 0.1;
    /// the right tile passes 5.25 and ends at 0.75.
    /// </summary>
    private Vector3[] GetMatchPath(Vector3 start, Vector3 center)
    {
        Vector3[] path = new Vector3[2];
        const float offset = 2.25f;
        float middleX = 0f;
        if (center.x > start.x)
        {
            middleX = start.x - offset;
        }
        else if (center.x < start.x)
        {
            middleX = start.x + offset;
        }
        else
        {
            // For vertically aligned tiles, the upper tile takes the left side and the lower tile
            // the right side.
            middleX = start.y > center.y ? start.x - offset : start.x + offset;
        }

        path[0] = new Vector3(middleX, (center.y + start.y) * 0.5f, center.z);

        if (center.x > start.x)
        {
            center.x = center.x - TILE_GAP_X;
            center.z = center.z + .1f;
        }
        else if (center.x < start.x)
        {
            center.x = center.x + TILE_GAP_X;
        }
        else
        {
            center.x = start.y > center.y ? center.x - TILE_GAP_X : center.x + TILE_GAP_X;
            center.z = start.y > center.y ? center.z + .1f : center.z;
        }

        path[1] = center;

        return path;
    }

    public void OnChangeTileState(Vector3 tilePos, bool isMatchable)
    {
        var tileUI = GetTileByPos(tilePos);

        if (tileUI != null)
        {
            tileUI.SetMatchable(isMatchable);
        }
    }

    /// <summary>
    /// Only the first win marks the tutorial cleared and hides its text. onGameOver is raised one
    /// second later.
    /// </summary>
    public void OnGameOver(bool isWin)
    {
        if (isWin && !DataContainer<Root>.Data.gameData.record.isTutorialClear)
        {
            DataContainer<Root>.Data.gameData.record.isTutorialClear = true;
            DataContainer<Root>.Data.gameData.SaveContext();

            HideTutorial();
        }

        StartCoroutine(CoWaitForGameOver(isWin));
    }

    private IEnumerator CoWaitForGameOver(bool isWin)
    {
        yield return new WaitForSeconds(1f);

        if (onGameOver != null)
        {
            onGameOver(isWin);
        }
    }

    /// <summary>
    /// Linear search using Unity's Vector3 equality, which allows a tiny tolerance; returns null
    /// when no tile matches.
    /// </summary>
    private TileUI GetTileByPos(Vector3 pos)
    {
        return tiles.Find(t => t.Pos == pos);
    }

    /// <summary>
    /// Centre of unmatched tiles, with the board lengths lowered to their extents; the lengths
    /// never grow here. With nothing left it returns zero and leaves the lengths alone. The banner
    /// lifts the board by half its height: minY -4, maxY 6 and banner 2 give y 0 instead of -1.
    /// </summary>
    private Vector3 GetCurrentLevelCenter()
    {
        float marginBottom = 0f;

        marginBottom += bannerHeight;

        List<Vector3> tilePositions = new List<Vector3>();

        foreach (var tile in tiles)
        {
            if (mahjong[tile.X, tile.Y, tile.Z].State ==
                    Tile.TileState.MATCHED)
            {
                continue;
            }

            tilePositions.Add(tile.OriginLocalPos);
        }

        if (tilePositions.Count == 0)
        {
            return Vector3.zero;
        }

        var minX = tilePositions.Min(t => t.x);
        var maxX = tilePositions.Max(t => t.x);
        var minY = tilePositions.Min(t => t.y);
        var maxY = tilePositions.Max(t => t.y);

        float xlength = Mathf.Abs(minX - maxX);
        float ylength = Mathf.Abs(minY - maxY);

        if (currentXLength > xlength)
        {
            currentXLength = xlength;
        }

        if (currentYLength > ylength)
        {
            currentYLength = ylength;
        }

        return -new Vector3((minX + maxX) * 0.5f,
            (minY + maxY - marginBottom) * 0.5f,
            0);
    }

    /// <summary>
    /// Example: 12 units wide gives 9 / 12 = 0.75; GetZoomFactor clamps the result.
    /// </summary>
    private float GetXZoomFactor(float xLength)
    {
        return 1f * (MAX_BOARD_SIZE_X / xLength);
    }

    private float GetYZoomFactor(float yLength)
    {
        return 1f * (MAX_BOARD_SIZE_Y / yLength);
    }

    #endregion // FUNCTIONS
}
