/*
 * Receives a Tile's state changes, its matches with another tile, and shuffles.
 */
using UnityEngine;

public interface ITileListener
{
	void OnChangeState(Tile self, bool isMatchable);
	void OnMatchTile(Tile self, Tile other);
	void OnShuffle(Tile self, int imgIndex);
}
