/*
 * Holds the tiles of one layer and answers questions over them: whether all are matched, which
 * remain, and which are free.
 */
using UnityEngine;

using System.Collections.Generic;

using PriveLio.Diagnostics;

public class TileLayer {
  private List<Tile> tiles = new List<Tile>();
  public List<Tile> Tiles { get { return tiles; }}

  private int layerIndex = -1;
  public int LayerIndex { get {return layerIndex;}}

  public TileLayer() {
  }

  /// <summary>
  /// Keeps the caller's list itself rather than a copy, so the layer and the caller share one list;
  /// the previous list is emptied first.
  /// </summary>
  public void Init(int index, List<Tile> _tiles) {
    tiles.Clear();
    layerIndex = index;

    tiles = _tiles;
  }

  public void Reset() {
    foreach (Tile tile in tiles) {
      tile.Reset();
    }
  }

  /// <summary>
  /// An empty layer counts as all matched.
  /// </summary>
  public bool IsAllTileMatched() {
    bool isAllMatched = true;

    foreach (Tile t in tiles) {
      if(t.State != Tile.TileState.MATCHED) {
        isAllMatched = false;
        break;
      }
    }

    return isAllMatched;
  }

  public List<Tile> GetRemainTiles() {
    List<Tile> remains = new List<Tile>();

    foreach (Tile t in tiles) {
      if(t.State != Tile.TileState.MATCHED) {
        remains.Add(t);
      }
    }

    return remains;
  }

  public List<Tile> GetMatchableTiles() {
    List<Tile> matchables = new List<Tile>();

    foreach(Tile t in tiles) {
      if(t.State == Tile.TileState.MATCHABLE) {
        matchables.Add(t);
      }
    }

    return matchables;
  }
}
