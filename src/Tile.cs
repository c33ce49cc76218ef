/*
 * Holds one board tile: its image, a type derived from that image, a 2x2 block of grid cells
 * starting at its ground cell, and a state. When a listener is set, SetMatchable and Shuffle
 * notify it, and MatchTile marks both tiles matched and then reports the match. Matched alone
 * changes the state without notifying anyone.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using PriveLio.Diagnostics;

public class Tile {
  public enum TileType { NONE, NORMAL, SEASON, FLOWER }
  public enum TileState { NONE, MATCHABLE, MATCHING, UNMATCHABLE, MATCHED }

  private TileType type = TileType.NONE;
  public TileType Type { get { return type; }}
  
  private TileState tileState = TileState.NONE;
  public TileState State { get { return tileState; }}

  private List<Point> bounds = new List<Point>();
  public List<Point> Bounds {
    get {
      Debugger.Assert(bounds.Count == 4);
      return bounds;
    }
  }

  public Point Ground { get { 
    Debugger.Assert(bounds.Count > 0);
    return bounds[0];
  }}
  
  private int layerIndex = -1;
  public int LayerIndex { get { return layerIndex; }}
  
  private int imageIndex = -1;
  public int ImageIndex { get { return imageIndex; } }

  /// <summary>
  /// Kept from Init so that Reset can undo shuffles.
  /// </summary>
  private int originImageIndex = -1;
  public int OriginImageIndex { get { return originImageIndex; }}

  private ITileListener listener;

  public Tile() {
  }

  /// <summary>
  /// Starts as UNMATCHABLE rather than NONE, because SetMatchable ignores a tile in NONE.
  /// </summary>
  public void Init(int imgIndex, Point ground, int layer, ITileListener _listener) {
    Debugger.Assert(imgIndex >= 0);
    Debugger.Assert(true);

    listener = _listener;
    tileState = TileState.UNMATCHABLE;

    imageIndex = imgIndex;
    originImageIndex = imgIndex;

    SetTypeByIndex(imgIndex);

    layerIndex = layer;
    SetBounds(ground);
  }

  public void Shuffle(int imgIndex) {
    imageIndex = imgIndex;

    SetTypeByIndex(imgIndex);

    if(listener != null) {
      listener.OnShuffle(this, imgIndex);
    }
  }

  public void Reset() {
    tileState = TileState.UNMATCHABLE;
    imageIndex = originImageIndex;
    SetTypeByIndex(originImageIndex);
    SetMatchable(false);
  }

  /// <summary>
  /// 35 to 38 give SEASON and 39 to 42 give FLOWER; only NORMAL tiles need an equal image to match.
  /// </summary>
  private void SetTypeByIndex(int imgIndex) {
    if(imgIndex >= 35 && imgIndex <= 38) {
      type = TileType.SEASON;
    } else if(imgIndex >= 39 && imgIndex <= 42) {
      type = TileType.FLOWER;
    } else {
      type = TileType.NORMAL;
    }
  }

  /// <summary>
  /// Ground is always the first cell: ground (4, 2) gives (4, 2), (5, 2), (4, 3) and (5, 3).
  /// </summary>
  private void SetBounds(Point ground) {
    if(bounds.Count > 0) {
      bounds.Clear();
    }

    bounds.Add(ground);
    bounds.Add(new Point(ground.x + 1, ground.y));
    bounds.Add(new Point(ground.x, ground.y + 1));
    bounds.Add(new Point(ground.x + 1, ground.y + 1));
  }

  public bool ContainBounds(List<Point> _bounds) {
    foreach (Point p in _bounds) {
      if (ContainPoint(p)) {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// List.Contains compares cells by Point equality.
  /// </summary>
  public bool ContainPoint(Point pt) {
    return bounds.Contains(pt);
  }

  /// <summary>
  /// A MATCHED tile stays matched whatever is passed, and a tile that never went through Init stays
  /// NONE.
  /// </summary>
  public void SetMatchable(bool isMatchable) {
    if(tileState == TileState.NONE || tileState == TileState.MATCHED) {
      return;
    }

    tileState = isMatchable ? TileState.MATCHABLE : TileState.UNMATCHABLE;

    if(listener != null) {
      listener.OnChangeState(this, isMatchable);
    }
  }

  /// <summary>
  /// Does nothing unless both tiles are MATCHABLE, and only this tile's listener hears of the
  /// match.
  /// </summary>
  public void MatchTile(Tile other) {
    Debugger.Assert(other != null);
    if(tileState != TileState.MATCHABLE || other.State != TileState.MATCHABLE) {
      return;
    }

    Matched();
    other.Matched();
    
    if(listener != null) {
      listener.OnMatchTile(this, other);
    }
  }

  public void Matched() {
    tileState = TileState.MATCHED;
  }
}
