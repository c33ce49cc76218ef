/*
 * Board rules for a layered Mahjong tile list. Tiles are addressed by layer and grid point, and
 * GetTileWithPos is the lookup the other checks build on. IsTileMatchable decides whether a tile
 * is free: not covered from the layer above by an unmatched tile, and open on at least one side. A
 * tile in the MATCHED state never blocks another. FindTilePair searches a pairing map in both
 * directions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using PriveLio;
using PriveLio.Diagnostics;


public class TileUtil
{
	public static bool IsTwoTileMatchable (Tile t1, Tile t2)
	{
		Debugger.Assert(t1 != null);
		Debugger.Assert(t2 != null);
		bool result = false;
		
		// Tiles at the same ground position are treated as the same tile and never match.
		// Otherwise flowers match any flower, seasons any season, and normal tiles only the same
		// ImageIndex; any other type yields false.
		if(t1.Ground == t2.Ground) { return false; }
		switch(t1.Type)
		{
		case Tile.TileType.FLOWER:
			result = t2.Type == Tile.TileType.FLOWER;
			break;
		case Tile.TileType.SEASON:
			result = t2.Type == Tile.TileType.SEASON;
			break;
		case Tile.TileType.NORMAL:
			result = t2.ImageIndex == t1.ImageIndex;
			break;
		default:
			Debugger.Assert(true);
			break;
		}
		
		return result;
	}
	
	public static Vector3 GetTilePos (Tile tile)
	{
		Debugger.Assert(tile != null);
		// The layer becomes z, so higher layers get larger z values.
		return new Vector3(tile.Ground.x, tile.Ground.y, tile.LayerIndex);
	}
	
	public static bool IsTileMatchable (List<Tile> targetList, Tile tile)
	{
		Debugger.Assert(tile != null);
		
		// 위에 타일 있으면 FALSE
		bool noUpperTile = true;
		// Checking for any tile on the next layer first skips the per-point scan on the top layer.
		if(targetList.Find(delegate(Tile t) {
			return (t.LayerIndex == tile.LayerIndex + 1);
		}) != null) {
			foreach(Point pt in tile.Bounds)
			{
				Tile upperTile = GetTileWithPos(targetList, tile.LayerIndex + 1, pt);
				if(upperTile != null && upperTile.State != Tile.TileState.MATCHED) {
					noUpperTile = false;
					break;
				}
			}
		}
		
		bool noLeftTile = true;
		bool noRightTile = true;
		// A tile with x below 2 counts as open on the left. This also keeps the probed x at 0 or
		// more, as GetTileWithPos asserts.
		if((tile.Ground.x - 2) >= 0)
		{
			// The left neighbour is found through the cell at x-1 and the right through x+2, on
			// both rows y and y+1, so a tile spans two cells each way.
			Tile leftBottom = GetTileWithPos(targetList, tile.LayerIndex, new Point(tile.Ground.x - 1, tile.Ground.y));
			Tile leftTop = GetTileWithPos(targetList, tile.LayerIndex, new Point(tile.Ground.x - 1, tile.Ground.y + 1));
			
			if(leftBottom != null && leftBottom.State != Tile.TileState.MATCHED) {
				noLeftTile = false;
			}
			if(leftTop != null && leftTop.State != Tile.TileState.MATCHED) {
				noLeftTile = false;
			}
		}
		
		
		Tile rightBottom = GetTileWithPos(targetList, tile.LayerIndex, new Point(tile.Ground.x + 2, tile.Ground.y));
		Tile rightTop = GetTileWithPos(targetList, tile.LayerIndex, new Point(tile.Ground.x + 2, tile.Ground.y + 1));
		
		if(rightBottom != null && rightBottom.State != Tile.TileState.MATCHED) {
			noRightTile = false;
		}
		if(rightTop != null && rightTop.State != Tile.TileState.MATCHED) {
			noRightTile = false;
		}
		
		// Free means at least one side is open and nothing unmatched lies on top.
		if(noLeftTile || noRightTile) {
			if(noUpperTile) {
				return true;
			}
		}
		
		return false;
	}
	
	public static bool HasBelowTiles (List<Tile> targetList, Tile tile)
	{
		// Layer 0 has nothing below it.
		if(tile.LayerIndex - 1 < 0) { return false; }
		
		int below = tile.LayerIndex - 1;
		return targetList.FindAll(delegate(Tile t) {
			return (t.LayerIndex == below) && t.ContainBounds(tile.Bounds);
		}).Count > 0;
	}
	
	public static bool HasSameUpperTile (List<Tile> targetList, Tile tile)
	{
		// Covering tiles are those on the next layer whose ContainBounds accepts this tile's
		// bounds.
		List<Tile> upperTiles = targetList.FindAll(delegate(Tile t) {
			return (t.LayerIndex == (tile.LayerIndex + 1)) && t.ContainBounds(tile.Bounds);
		});
		
		foreach(Tile t in upperTiles)
		{
			// Only the first covering tile in list order decides the result, using the same type
			// and image rules as IsTwoTileMatchable.
			switch(tile.Type)
			{
				case Tile.TileType.FLOWER:
					return (t.Type == Tile.TileType.FLOWER);
				case Tile.TileType.SEASON:
					return (t.Type == Tile.TileType.SEASON);
				case Tile.TileType.NORMAL:
					return (tile.ImageIndex == t.ImageIndex);
				default:
					Debugger.Assert(true);
					break;
			}
		}
		return false;
	}
	
	public static Tile GetTileWithPos (List<Tile> targetList, int layerIndex, Point pt)
	{
		Debugger.Assert(layerIndex >= 0);
		Debugger.Assert(pt.x >= 0);
		Debugger.Assert(pt.y >= 0);
		
		// Returns the first tile in list order on that layer that contains the point, or null.
		return targetList.Find(delegate(Tile t) {
			return (t.LayerIndex == layerIndex) && t.ContainPoint(pt);
		});
	}
	
	/// <summary>
	/// Returns (t, partner) when t is a key, (key, t) for the first key in enumeration order when t
	/// is a value, and (null, null) when t is in neither.
	/// </summary>
	public static KeyValuePair<Tile, Tile> FindTilePair (Dictionary<Tile, Tile> dic, Tile t)
	{
		KeyValuePair<Tile, Tile> pair = new KeyValuePair<Tile, Tile>(null, null);
		if(dic.ContainsKey(t)) {
			pair = new KeyValuePair<Tile, Tile>(t, dic[t]);
		} else if(dic.ContainsValue(t))
		{
			Tile key = dic.Where(delegate(KeyValuePair<Tile, Tile> p) {
				return p.Value == t;
			}).Select (delegate(KeyValuePair<Tile, Tile> p) {
				return p.Key;
			}).FirstOrDefault();
			pair = new KeyValuePair<Tile, Tile>(key, t);
		}
		
		return pair;
	}
}
