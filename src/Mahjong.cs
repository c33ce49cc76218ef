/*
 * Runs one Mahjong solitaire board. A constructor builds a Level and calls SetupGame, which groups
 * the level's tiles into TileLayer objects by layer and marks the free tiles. Each Tile reports
 * back through the ITileListener methods here, and this class passes tile positions on to an
 * IMahjongInterface for display. Match, Hint and Shuffle drive play, and each completed match
 * recomputes which tiles are free and decides a win or a loss. Hint and shuffle uses are counted
 * per game and in the saved record, and changes to that record raise static events.
 */
using UnityEngine;
using System.Linq;

using System.Collections.Generic;

using PriveLio.Diagnostics;


public class Mahjong : ITileListener {

  /// <summary>
  /// READY lasts only until SetupGame ends; WIN and LOSE are set only by OnMatchTile and
  /// ForceGameOver.
  /// </summary>
  public enum GameState { READY, PLAY, PAUSE, WIN, LOSE }
  private GameState state = GameState.READY;
  public GameState State { get { return state; } }

  private IMahjongInterface listener = null;

  /// <summary>
  /// SetupGame zeroes it, and SaveCurrentGame stores it cut to an int, so 12.9 is saved as 12.
  /// </summary>
  private float _playTime = 0f;
  public float PlayTime {
    get { return _playTime; }
    set { _playTime = value; }
  }

  private List<TileLayer> layers = new List<TileLayer>();

  /// <summary>
  /// Builds a fresh list on every read, layer 0 first; its entries are the board's own tile
  /// objects, not copies.
  /// </summary>
  public List<Tile> Tiles {
    get {
      List<Tile> list = new List<Tile>();
      foreach (TileLayer layer in layers) {
        list.AddRange(layer.Tiles);
      }

      return list;
    }
  }

  /// <summary>
  /// Matches the ground cell only: for a tile grounded at (4, 2), [4, 2, z] finds it, but [5, 2, z]
  /// is null unless another tile is grounded there.
  /// </summary>
  public Tile this[int x, int y, int z] {
    get {
      Debugger.Assert(x >= 0);
      Debugger.Assert(y >= 0);
      Debugger.Assert(z >= 0 && z < layers.Count);

      return layers[z].Tiles.Find(t => t.Ground.x == x && t.Ground.y == y);
    }
  }

  private Level currentLevel;
  public Level CurrentLevel { get {return currentLevel;}}

  /// <summary>
  /// Per-game counts that SetupGame zeroes; the saved record keeps the lifetime totals separately.
  /// </summary>
  private int hintUsed = 0;
  private int shuffleUsed = 0;

  public int HintUsed { get {return hintUsed;}}
  public int ShuffleUsed { get {return shuffleUsed;}}

  /// <summary>
  /// Raised from Hint and Shuffle on the first use ever recorded, and when one game reaches ten
  /// uses, with each ten-times event raised once per record.
  /// </summary>
  public static event System.Action onUseFirstHint;
  public static event System.Action onUseHintTenTimes;
  public static event System.Action onUseFirstShuffle;
  public static event System.Action onUseShuffleTenTimes;
  
  /// <summary>
  /// _listener may be null, and every call to it is guarded.
  /// </summary>
  public Mahjong( int _packNum, int _levelNum, IMahjongInterface _listener, bool _isDaily = false) {

    listener = _listener;
    currentLevel = new Level(_packNum, _levelNum, this, _isDaily);
    currentLevel.onStarCountChanged += OnStarCountChanged;

    SetupGame();
  }

  public Mahjong( Data.Level level, IMahjongInterface _listener) {
    listener = _listener;
    currentLevel = new Level(level, this);
    currentLevel.onStarCountChanged += OnStarCountChanged;

    SetupGame();
  }

  /// <summary>
  /// Layers are built for each index from 0 to TopLayerIndex inclusive. OnSetup runs before state
  /// becomes PLAY.
  /// </summary>
  private void SetupGame() {
    if(layers.Count > 0) {
      layers.Clear();
    }

    _playTime = 0;
    
    hintUsed = 0;
    shuffleUsed = 0;

    for(int i=0; i<= currentLevel.TopLayerIndex; i++) {
      TileLayer layer = new TileLayer();
      layer.Init(i, currentLevel.GetTilesWithLayerIndex(i));

      layers.Add(layer);
    }

    // Flags are set only once all layers exist, so that each tile is judged against the full board
    // rather than against the layers added so far.
    foreach(Tile t in Tiles) {
      t.SetMatchable( TileUtil.IsTileMatchable(Tiles, t) );
    }

    if(listener != null) {
      listener.OnSetup( this );
    }

    state = GameState.PLAY;

    Debug.Log("Mahjong : Initialze Complete");
  }

  /// <summary>
  /// Tile.Reset restores each tile's original image and leaves it unmatchable; game state, play
  /// time and counters are not touched.
  /// </summary>
  public void ResetGame() {
    foreach (TileLayer layer in layers) {
      layer.Reset();
    }
  }

  public void PauseGame() {
    state = GameState.PAUSE;
    Debug.Log("Pause State : " + state);
  }

  /// <summary>
  /// Nothing is saved for a finished game or for one with no free pair left. Otherwise the index,
  /// time and record come from the pack data and the tiles come from TileToString, and SaveContext
  /// persists them with the play time and star count.
  /// </summary>
  public void SaveCurrentGame() {
    if (state == GameState.WIN || state == GameState.LOSE) {
      return;
    }

    if (GetMatchablePairCount() == 0) {
      return;
    }

    // A daily puzzle is not saved: a saved board resumes as a level of the packs.
    if (currentLevel.IsDaily) {
      return;
    }

    Data.Level savedLevel = new Data.Level();

    Data.Level level = DataContainer<Data.Root>.Data.packages[currentLevel.PackNumber].levels[currentLevel.LevelNumber];
    savedLevel.index = level.index;
    savedLevel.time = level.time;
    savedLevel.record = level.record;
    savedLevel.tiles = TileToString();

    DataContainer<Data.Root>.Data.gameData.record.savedPlayTime = (int) _playTime;
    DataContainer<Data.Root>.Data.gameData.record.savedStarCount = currentLevel.BrightStarCount;
    DataContainer<Data.Root>.Data.gameData.record.savedLevel = savedLevel;

    DataContainer<Data.Root>.Data.gameData.SaveContext();

    Debug.Log("Game Saved");
  }

  /// <summary>
  /// Each unmatched tile becomes eight digits, two each for image, ground x, ground y and layer:
  /// image 7 grounded at (3, 12) on layer 1 gives "07031201". Each value must stay within 0 to 99
  /// to keep the fixed width.
  /// </summary>
  public string[] TileToString() {
    List<string> arr = new List<string>();

    foreach (Tile t in Tiles) {
      if(t.State == Tile.TileState.MATCHED) {
        continue;
      }

      string s = string.Format("{0:D2}{1:D2}{2:D2}{3:D2}",
      t.ImageIndex, t.Ground.x, t.Ground.y, t.LayerIndex);

      arr.Add(s);
    }

    return arr.ToArray();
  }

  public void ResumeGame() {
    state = GameState.PLAY;
    Debug.Log("Resume State : " + state);
  }

  /// <summary>
  /// Ends as a loss without looking at the board and tells the listener false, the same way a loss
  /// from OnMatchTile does.
  /// </summary>
  public void ForceGameOver() {
    state = GameState.LOSE;
    if(listener != null) {
      listener.OnGameOver(false);
    }
  }

  /// <summary>
  /// Tile.MatchTile ignores the call unless both tiles are MATCHABLE; a match that succeeds comes
  /// back through the tile's listener.
  /// </summary>
  public void Match(Tile t1, Tile t2) {
    t1.MatchTile(t2);
  }

  /// <summary>
  /// Only shows a random free pair by sending its two positions to the listener; no tile is
  /// matched.
  /// </summary>
  public void Hint(bool isTutorial = false) {
    Tile[] pair = GetMatchablePair();
    
    Debugger.Assert(pair.Length == 2);

    hintUsed ++;

    // The tutorial's own hints are not the player's. Each event is raised before its saved value
    // changes, because the quests check that value first.
    if(!isTutorial) {
      var record = DataContainer<Data.Root>.Data.gameData.record;
      if(record.usedHintCount == 0 && onUseFirstHint != null) onUseFirstHint();
      record.usedHintCount ++;
      if(hintUsed == 10 && !record.isUsedHintTenTimes) {
        if(onUseHintTenTimes != null) onUseHintTenTimes();
        record.isUsedHintTenTimes = true;
      }
      DataContainer<Data.Root>.Data.gameData.SaveContext();
    }

    if(listener != null) {
      listener.OnUseHint( GetTilePos(pair[0]),
                          GetTilePos(pair[1]));
    }
  }

  /// <summary>
  /// Deals new images in two stages. First it plays a game on copies of the unmatched tiles that
  /// have no listener: each round removes two copies and records them as a pair, until none is
  /// left. It then gives each recorded pair of real tiles two matching images drawn from the images
  /// still on the board. Positions and states stay the same.
  /// </summary>
  public void Shuffle() {
    List<Tile> origins = new List<Tile>();
    List<int> imageIndices = new List<int>();
    Dictionary<Tile, Tile> simulatedPairs = new Dictionary<Tile, Tile>();

    System.Random rnd = new System.Random();

    foreach (Tile t in Tiles) {
      if(t.State == Tile.TileState.MATCHED) {
        continue;
      }

      // A null listener keeps the simulation's state changes away from this class and from the
      // display.
      Tile o = new Tile();
      imageIndices.Add(t.ImageIndex);

      o.Init(t.ImageIndex, t.Ground, t.LayerIndex, null);
      origins.Add(o);
    }

    foreach (Tile t in origins) {
      t.SetMatchable( TileUtil.IsTileMatchable(origins, t) );
    }

    List<int> choicedIDs = new List<int>();
    
    // Tiles lists layer 0 first, so reversing it makes Find and FindAll meet the upper layers
    // first.
    origins.Reverse();
    do
    {
      List<Tile> matchableTiles = origins.FindAll( t => t.State == Tile.TileState.MATCHABLE);

      Tile o1 = null;
      Tile o2 = null;

      // Free copies that TileUtil.HasBelowTiles accepts are preferred. Sorting the index range by
      // random keys picks them at random: for 0..4, the order 3, 0, 4, 1, 2 yields indices 3 and
      // 0.
      if(matchableTiles.FindAll( t => TileUtil.HasBelowTiles(origins, t) ).Count > 0) {
        List<Tile> topTiles = matchableTiles.FindAll( t => TileUtil.HasBelowTiles(origins, t));

        int count = topTiles.Count > 1 ? 2 : 1;
        choicedIDs = Enumerable.Range(0, topTiles.Count).OrderBy(x => rnd.Next()).Take(count).ToList();

        o1 = topTiles[choicedIDs[0]];

        if( count == 2) {
          o2 = topTiles[choicedIDs[1]];
        } else {
          // With a single covering tile, its partner is any other free tile.
          o2 = matchableTiles.Find(t => t != o1);
        }
      } else {
        choicedIDs = Enumerable.Range(0, matchableTiles.Count).OrderBy(x => rnd.Next()).Take(2).ToList();

        o1 = matchableTiles[choicedIDs[0]];
        o2 = choicedIDs.Count > 1 ? matchableTiles[choicedIDs[1]] : null;
      }

      // A lone free tile is paired with any other tile left, so the deal stays in pairs.
      if (o2 == null) o2 = origins.Find(t => t != o1 && t.State != Tile.TileState.MATCHED);

      Debugger.Assert(o1 != o2);
      Debugger.Assert(o1 != null);
      Debugger.Assert(o2 != null);

      // Both copies are marked matched right away, so neither can be chosen again and Add never
      // meets a repeated key.
      simulatedPairs.Add(o1, o2);

      if(o1 != null) {
        o1.Matched();
      }

      if(o2 != null) {
        o2.Matched();
      }
    
      // Freedom is recomputed over the copies after each removal, because the next round's choice
      // depends on it.
      foreach (Tile t in origins) {
        t.SetMatchable( TileUtil.IsTileMatchable(origins, t) );
      }
    } while (origins.FindAll(t => t.State != Tile.TileState.MATCHED).Count > 0);

    int imgIndex = -1;
    int imgIndex2 = -1;

    // The board's own tiles of each dealt pair, which the second pass swaps images between.
    Dictionary<Tile, Tile> boardPairs = new Dictionary<Tile, Tile>();

    foreach(KeyValuePair<Tile, Tile> t in simulatedPairs) {
      Tile tile1 = t.Key;
      Tile tile2 = t.Value;

      Debugger.Assert(tile1 != null);
      Debugger.Assert(tile2 != null);

      // UnityEngine.Random.Range with int arguments excludes the upper bound, so ri1 is always a
      // valid index.
      int ri1 = Random.Range(0, imageIndices.Count);
      imgIndex = imageIndices[ ri1 ];

      Debugger.Assert( imgIndex != 0, "ImageIndex != 0, indices["+ri1+"]");

      // Remove takes out one occurrence only, so a duplicate image stays in the pool for later
      // pairs.
      imageIndices.Remove(imgIndex);

      // Each copy maps back to the board tile with the same ground and layer; Tile.Shuffle on that
      // tile reaches the display through OnShuffle.
      Tile revTile1 = Tiles.Find(k => k.Ground == tile1.Ground && k.LayerIndex == tile1.LayerIndex);
      revTile1.Shuffle(imgIndex);

      // The partner follows SetTypeByIndex: any image from 35 to 38 pairs with any other in that
      // range, 39 to 42 likewise, and any other image needs an equal index. List.Find returns 0
      // when nothing fits, which the assert checks.
      if ( imgIndex >= 35 && imgIndex <= 38 ) {
        imgIndex2 = imageIndices.Find(i => i >= 35 && i <= 38 );
      } else if ( imgIndex >= 39 && imgIndex <= 42 ) {
        imgIndex2 = imageIndices.Find(i => i >= 39 && i <= 42 );
      } else {
        imgIndex2 = imageIndices.Find(i => i == imgIndex );  
      }

      Debugger.Assert( imgIndex2 != 0, "ImageIndex2 != 0");

      imageIndices.Remove(imgIndex2);

      Tile revTile2 = Tiles.Find(k => k.Ground == tile2.Ground && k.LayerIndex == tile2.LayerIndex);
      revTile2.Shuffle(imgIndex2);
      boardPairs.Add(revTile1, revTile2);
    }

    // For each board tile that TileUtil.HasSameUpperTile flags, the images of its dealt pair are
    // swapped with those of the pair holding the first tile that TileUtil.IsTwoTileMatchable
    // rejects against it. Whole pairs swap, so each pair keeps two matching images.
    for ( int i = 0; i < Tiles.Count; i ++ )
    {
      if ( TileUtil.HasSameUpperTile( Tiles, Tiles[i] ))
      {
        var pair = TileUtil.FindTilePair( boardPairs, Tiles[i] );
        var targetTile = Tiles.Find( x=> !TileUtil.IsTwoTileMatchable( Tiles[i], x ));
        var targetPair = TileUtil.FindTilePair( boardPairs, targetTile );

        // Skips the swap when the tile or the target tile is not among the dealt pairs, as a
        // matched tile is not.
        if ( pair.Key == null || targetPair.Key == null || targetPair.Value == null )
        {
          continue;
        }

        int keyImage = pair.Key.ImageIndex;
        int valueImage = pair.Value.ImageIndex;

        pair.Key.Shuffle( targetPair.Key.ImageIndex );
        pair.Value.Shuffle( targetPair.Value.ImageIndex );

        targetPair.Key.Shuffle( keyImage );
        targetPair.Value.Shuffle( valueImage );
      }
    }

    // As in Hint, each event fires before the record changes, and the record is saved at once.
    shuffleUsed ++;

    var record = DataContainer<Data.Root>.Data.gameData.record;
    if(record.usedShuffleCount == 0 && onUseFirstShuffle != null) onUseFirstShuffle();
    record.usedShuffleCount ++;
    if(shuffleUsed == 10 && !record.isUsedShuffleTenTimes) {
      if(onUseShuffleTenTimes != null) onUseShuffleTenTimes();
      record.isUsedShuffleTenTimes = true;
    }
    DataContainer<Data.Root>.Data.gameData.SaveContext();
  }

  public void OnStarCountChanged(int starCount) {
    if( listener != null ) {
      listener.OnStarCountChanged(starCount);
    }
  }

  private bool IsShuffledTileMatchable(List<Tile> targetList, Tile target) {
    Debugger.Assert(currentLevel != null);
    Debugger.Assert(targetList != null && targetList.Count != 0);
    Debugger.Assert(target != null);

    int targetLayer = target.LayerIndex;
    
    if(target.LayerIndex + 1 < currentLevel.TopLayerIndex) {
      
      foreach(Point p in target.Bounds) {
        Tile top = targetList.Find(t => t.LayerIndex == targetLayer +1 && t.ContainPoint(p));
        if(top != null && top.State != Tile.TileState.MATCHED) {
          return false;
        }
      }
    }

    if(target.Ground.x - 2 >= 0) {
      Point leftPt = new Point(target.Ground.x - 2, target.Ground.y);

      Tile left = targetList.Find(t => t.LayerIndex == targetLayer && t.ContainPoint(leftPt));
      
      if( left == null || left.State == Tile.TileState.MATCHED) {
        return true;
      }
    }

    Point rightPt = new Point(target.Ground.x + 2, target.Ground.y);
    Tile right = targetList.Find(t => t.LayerIndex == targetLayer && t.ContainPoint(rightPt));

    if( right == null || right.State == Tile.TileState.MATCHED) {
      return true;
    }

    return false;
  }

  public void AutoZoom() {
  }

  #region ITileListener
  
  /// <summary>
  /// Called by a tile after it and its partner are marked matched. Freedom is recomputed first so
  /// the checks below see the new board: all matched means WIN, otherwise no free pair means LOSE,
  /// otherwise play goes on.
  /// </summary>
  public void OnMatchTile(Tile tile, Tile other) {
    Debugger.Assert(tile != null);
    Debugger.Assert(other != null);

    foreach (Tile t in Tiles) {
      t.SetMatchable( TileUtil.IsTileMatchable(Tiles, t) );
    }

    if(listener != null) {
      listener.OnMatchTile( GetTilePos(tile), GetTilePos(other) );
    }

    if( IsAllTileMatched() ) {
      state = GameState.WIN;
      if(listener != null) {
        listener.OnGameOver(true);
      }
    } else if (GetMatchablePairCount() == 0) {
      state = GameState.LOSE;
      if (listener != null) {
        listener.OnGameOver(false);
      }
    }
  }

  public void OnShuffle(Tile tile, int imgIndex) {
    Debugger.Assert(tile != null);
    Debugger.Assert(imgIndex != 0);

    if(listener != null) {
      listener.OnShuffle(GetTilePos(tile), imgIndex);
    }
  }

  /// <summary>
  /// Receives every SetMatchable call from a tile whose listener is this class, so one recompute
  /// sends a message for each tile that is not matched.
  /// </summary>
  public void OnChangeState(Tile tile, bool isMatchable) {
    Debugger.Assert(tile != null);

    Vector3 pos = GetTilePos(tile);

    if(listener != null) {
      listener.OnChangeTileState(pos, isMatchable);
    }
  }

  #endregion

  /// <summary>
  /// Counts tiles in every state except MATCHED, including unmatchable ones.
  /// </summary>
  public int RemainTileCount() {
    Debugger.Assert(Tiles != null);

    int count = 0;

    foreach (Tile tile in Tiles) {
      if(tile.State == Tile.TileState.MATCHED) {
        continue;
      }

      count++;
    }

    return count;
  }

  /// <summary>
  /// Also true for a board with no layers, because the flag is then never cleared.
  /// </summary>
  private bool IsAllTileMatched() {
    bool isAllMatched = true;

    foreach (TileLayer layer in layers) {
      if(! layer.IsAllTileMatched()) {
        isAllMatched = false;
        break;
      }
    }

    return isAllMatched;
  }

  private List<Tile> GetMatchableTiles() {
    List<Tile> matchables = new List<Tile>();

    foreach(TileLayer layer in layers) {
      matchables.AddRange(layer.GetMatchableTiles());
    }

    return matchables;
  }

  /// <summary>
  /// Returns two nulls when fewer than two tiles are free. Otherwise it tries free tiles in random
  /// order until one has a partner: any other FLOWER for a FLOWER, any other SEASON for a SEASON,
  /// or an equal image for a NORMAL tile.
  /// </summary>
  public Tile[] GetMatchablePair() {
    List<Tile> matches = GetMatchableTiles();

    if(matches.Count < 2) {
      return new Tile[2];
    }
    System.Random rnd = new System.Random();
    List<int> rangeValue = Enumerable.Range(0, matches.Count - 1).OrderBy(x => rnd.Next()).Take(matches.Count).ToList();

    Tile target = null;
    Tile candidate = null;

    int i = 0;
    do {
      target = matches[ rangeValue[i] ];

      switch(target.Type) {
        case Tile.TileType.FLOWER:
          candidate = matches.Find( t => t != target && t.Type == Tile.TileType.FLOWER);
          break;
        case Tile.TileType.SEASON:
          candidate = matches.Find( t => t != target && t.Type == Tile.TileType.SEASON);
          break;
        case Tile.TileType.NORMAL:
          candidate = matches.Find( t => t != target && t.ImageIndex == target.ImageIndex);
          break;
        default:
          Debugger.Assert(true);
          break;
      }

      i ++;
    } while (candidate == null);

    return new Tile[] {target, candidate};
  }

  /// <summary>
  /// Each free tile adds half the size of its group, rounded down, and the total is halved. Two
  /// free tiles with image 5 give 1 + 1 = 2, halved to 1, while a lone tile adds 0. The result is
  /// zero exactly when no group has two free tiles, which is the condition that callers test.
  /// </summary>
  public int GetMatchablePairCount() {
    List<Tile> matchables = GetMatchableTiles();

    if(matchables.Count == 0) {
      return 0;
    }
    
    int totalCount = 0;
    int groupSize = 0;

    for ( int i = 0; i < matchables.Count; i ++ )
    {
      switch (matchables[i].Type) {
        case Tile.TileType.FLOWER:
          groupSize = matchables.FindAll(t => t.Type == Tile.TileType.FLOWER).Count;
          break;

        case Tile.TileType.SEASON:
          groupSize = matchables.FindAll(t => t.Type == Tile.TileType.SEASON).Count;
          break;

        case Tile.TileType.NORMAL:
          groupSize = matchables.FindAll(t => t.ImageIndex == matchables[i].ImageIndex).Count;
          break;

        default:
          Debugger.Assert(true);
          break;
      }

      totalCount += groupSize / 2;
    }

    return totalCount / 2;
  }

  /// <summary>
  /// The listener's key for a tile: ground x and y, with the layer as z.
  /// </summary>
  private Vector3 GetTilePos(Tile tile) {
    Debugger.Assert(tile != null);
    return new Vector3( tile.Ground.x, tile.Ground.y, tile.LayerIndex );
  }

  private Tile GetTileWithPos(int layerIndex, Point pt) {
    Debugger.Assert(layerIndex >= 0);
    Debugger.Assert(pt.x >= 0);
    Debugger.Assert(pt.y >= 0);
    Debugger.Assert(layerIndex < layers.Count);

    TileLayer layer = layers[layerIndex];
    
    return layer.Tiles.Find(t => t.ContainPoint(pt));
  }
}
