/*
 * Builds the tile board for one level from its encoded tile strings, fills placeholder tiles with
 * random images, and tracks the star rating and time milestone during play. Both constructors read
 * the level data and load the image pool. They then call GetTileFromData, which parses positions
 * and layers, records the board extents and column center, and hands placeholders to
 * GenerateRandomTileSet. That method pairs placeholders on a copy of the board, with images from
 * GetRandomTileIndices, and the results are copied back by layer and position. During play,
 * CheckMileStone and UseBrightStar lower the star count and report it through onStarCountChanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PriveLio.Diagnostics;

public class Level
{
	const int IMAGE_TYPES = 47;

	private List<Tile> tiles = new List<Tile> ();
	/// <summary>
	/// Highest layer, largest X and largest Y among the parsed tiles; all start at 0 and only grow
	/// in GetTileFromData.
	/// </summary>
	private int topLayerIndex;
	private int maxTileX;
	private int maxTileY;
	/// <summary>
	/// Integer mean of the distinct X columns, not of all tiles, so a column stacked with many
	/// tiles weighs the same as one with a single tile.
	/// </summary>
	private int centerX;

	private int packNum;
	private int levelNum;
	/// <summary>
	/// Play time at which one star is lost; it comes from the level data, or from GetLevelMileStone
	/// when the data gives 0.
	/// </summary>
	private int timeMileStone;
	private int totalTileCount;
	/// <summary>
	/// Current star rating: 3 for a new game or the saved count when resuming, and UseBrightStar
	/// never lowers it below 1.
	/// </summary>
	private int brightStarCount;
	private bool isTimeMileStonePassed;
	private bool hasItemUsed;
	private bool isDaily;

	#region static values
	/// <summary>
	/// Image index groups; the season and flower groups stay out of the pool and are only added by
	/// GetRandomTileIndices.
	/// </summary>
	private List<int> bambooTiles = new List<int>{1,2,3,4,5,6,6,7,8,9};
	private List<int> numberTiles = new List<int> {10,11,12,13,14,15,16,17,18};
	private List<int> circleTiles = new List<int> {19,20,21,22,23,24,25,26,27};
	private List<int> directionTiles = new List<int> {28,29,30,31};
	private List<int> dragonTiles = new List<int> {32,33,34};
	private List<int> seasonTiles = new List<int> {35,36,37,38};
	private List<int> flowerTiles = new List<int> {39,40,41,42};
	private List<int> elementsTiles = new List<int> {43,44,45,46,47};

	/// <summary>
	/// Refilled by each constructor; with the groups as listed it holds 40 entries, and value 6
	/// appears twice, so each full pass in GetRandomTileIndices uses it twice.
	/// </summary>
	private List<int> tilePool = new List<int>{ };
	#endregion

	/// <summary>
	/// Receives the new star count only when UseBrightStar actually changes it.
	/// </summary>
	public System.Action<int> onStarCountChanged;

	#region CONSTRUCTOR
	/// <summary>
	/// Starts a fresh game of a level from the regular packs or, with _isDaily, from the daily
	/// packs; stars begin at 3 and the milestone is not yet passed.
	/// </summary>
	public Level (int _packNum, int _levelNum, ITileListener _listener, bool _isDaily = false)
	{
		Debugger.Assert (_packNum >= 0);
		Debugger.Assert (_levelNum >= 0);
		packNum = _packNum;
		levelNum = _levelNum;
		brightStarCount = 3;
		isDaily = _isDaily;

		// A daily puzzle is day _levelNum of month _packNum in the daily packs.
		Data.Level level = isDaily ? DataContainer<Data.Root>.Data.dailyPacks[_packNum].levels[_levelNum] : DataContainer<Data.Root>.Data.packages[_packNum].levels[_levelNum];
		isTimeMileStonePassed = false;
		hasItemUsed = false;

		//  generateRandomTileSet //
		if (tilePool.Count > 0)
			tilePool.Clear ();

		// Season and flower values are left out here because GetRandomTileIndices adds them
		// separately.
		tilePool.AddRange (bambooTiles);
		tilePool.AddRange (numberTiles);
		tilePool.AddRange (circleTiles);
		tilePool.AddRange (directionTiles);
		tilePool.AddRange (dragonTiles);
		tilePool.AddRange (elementsTiles);

		string[] tilesData = level.tiles;
		tiles = GetTileFromData (tilesData, _listener);

		// Counts every tile, placeholders included, so a derived milestone scales with the full
		// board.
		totalTileCount = tiles.Count;

		// A time of 0 in the data means no fixed milestone, so one is derived from the tile count.
		if (level.time == 0) {
			timeMileStone = GetLevelMileStone (totalTileCount);
		} else {
			timeMileStone = level.time;
		}
	}

	/// <summary>
	/// Resumes a saved game: stars come from the saved record, and the milestone counts as passed
	/// if the saved play time is at least the level's time value. isDaily keeps its default false.
	/// </summary>
	public Level (Data.Level lv, ITileListener _listener)
	{
		Debugger.Assert (lv != null);
		int playTime = DataContainer<Data.Root>.Data.gameData.record.savedPlayTime;

		packNum = DataContainer<Data.Root>.Data.GetPackageIndex (lv);
		levelNum = lv.index;
		brightStarCount = DataContainer<Data.Root>.Data.gameData.record.savedStarCount;
		isTimeMileStonePassed = playTime >= lv.time;
		hasItemUsed = false;

		//  generateRandomTileSet //
		if (tilePool.Count > 0)
			tilePool.Clear ();

		tilePool.AddRange (bambooTiles);
		tilePool.AddRange (numberTiles);
		tilePool.AddRange (circleTiles);
		tilePool.AddRange (directionTiles);
		tilePool.AddRange (dragonTiles);
		tilePool.AddRange (elementsTiles);

		string[] tilesData = lv.tiles;
		tiles = GetTileFromData (tilesData, _listener);

		totalTileCount = tiles.Count;

		if (lv.time == 0) {
			timeMileStone = GetLevelMileStone (totalTileCount);
		} else {
			timeMileStone = lv.time;
		}
	}
	#endregion

	#region PUBLIC METHOD
	public List<Tile> TileData { get { return tiles; } }
	public int TopLayerIndex { get { return topLayerIndex; } }
	public int MaxTileX { get { return maxTileX; } }
	public int MaxTileY { get { return maxTileY; } }
	public int CenterX { get { return centerX; } }
	public int PackNumber { get { return packNum; } }
	public int LevelNumber { get { return levelNum; } }
	public int TimeMileStone { get { return timeMileStone; } }
	public int TotalTileCount { get { return totalTileCount; } }
	public int BrightStarCount { get { return brightStarCount; } }
	public bool IsTimeMileStonePassed { get { return isTimeMileStonePassed; } }
	public bool HasItemUsed { get { return hasItemUsed; } }
	public bool IsDaily { get { return isDaily; } }
	#endregion

	#region PRIVATE METHOD
	/// <summary>
	/// Each entry is read as four two-digit numbers: image, X, Y and layer. For example, 00120301
	/// is a placeholder (image 0) at X 12, Y 3 on layer 1. Placeholders are counted and must come
	/// in an even number. They get real images only after all entries are parsed, because the
	/// random fill needs the whole board.
	/// </summary>
	private List<Tile> GetTileFromData (string[] _data, ITileListener _listener)
	{
		List<Tile> tempList = new List<Tile> ();
		List<int> colList = new List<int> ();

		int randomTilesCount = 0;
		Tile tile = null;

		// The busy indicator stays up through parsing and the random fill and is hidden before
		// returning.
		CommonFunc.ShowIndicator ();
		foreach (string d in _data) {

			tile = new Tile ();
			int imageIndex = int.Parse (d.Substring (0, 2));

			if (imageIndex == 0)
				randomTilesCount++;

			int posX = int.Parse (d.Substring (2, 2));
			int posY = int.Parse (d.Substring (4, 2));
			int layerIndex = int.Parse (d.Substring (6, 2));

			tile.Init (imageIndex, new Point (posX, posY), layerIndex, _listener);
			tempList.Add (tile);

			//-- save TopLayerIndex
			if (topLayerIndex < layerIndex)
				topLayerIndex = layerIndex;

			//-- save MaxTileX
			if (maxTileX < posX)
				maxTileX = posX;

			//-- save MaxTileY
			if (maxTileY < posY)
				maxTileY = posY;

			//-- save unique Tile PosX for CenterX
			if (!colList.Contains(posX)) {
				colList.Add (posX);
			}
		}

		//-- calc CenterX
		int sum = 0;
		// Example: columns 2, 4, 6 and 10 sum to 22, so centerX is 22 / 4 = 5 after integer
		// division.
		foreach (int pos in colList) {
			sum += pos;
		}
		centerX = sum / colList.Count;

		Debugger.Assert (randomTilesCount % 2 == 0);
		if (randomTilesCount > 0) {

			List<Tile> generatedTile = GenerateRandomTileSet (tempList, tilePool, randomTilesCount);

			foreach (Tile t in tempList) {
				if (t.ImageIndex != 0)
					continue;

				// Each generated copy shares layer and position with its original, so a
				// placeholder finds its copy by those two values and takes its image while keeping
				// its own listener.
				Tile newTile = TileUtil.GetTileWithPos (generatedTile, t.LayerIndex, t.Ground);
				Debugger.Assert (newTile != null);
				t.Init (newTile.ImageIndex, t.Ground, t.LayerIndex, _listener);
			}
		}
		CommonFunc.HideIndicator ();

		return tempList;
	}

	/// <summary>
	/// An item use is recorded even when no star can be lost. A normal loss takes one star (3 to
	/// 2), while an item drops the count straight to 1; neither changes anything once the count is
	/// 1.
	/// </summary>
	public void UseBrightStar (bool fromItem = false)
	{
		if (fromItem)
			hasItemUsed = true;

		if (brightStarCount <= 1)
			return;

		if (fromItem) {
			brightStarCount = 1;
		} else {
			brightStarCount--;
		}

		if (onStarCountChanged != null) {
			onStarCountChanged.Invoke (brightStarCount);
		}
	}

	/// <summary>
	/// Acts at most once per level: the first call whose play time reaches the milestone sets the
	/// flag and costs one star.
	/// </summary>
	public void CheckMileStone (float playTime)
	{
		if (isTimeMileStonePassed == false && playTime >= TimeMileStone) {
			isTimeMileStonePassed = true;
			UseBrightStar ();
		}
	}

	public List<Tile> GetTilesWithLayerIndex (int index)
	{
		return tiles.FindAll (t => t.LayerIndex == index);
	}

	/// <summary>
	/// Example: 20 tiles give 30; 40 tiles give 2.5*40-45 = 55; 100 tiles give 2.5*100-50 = 200.
	/// Fractions are truncated, so 79 tiles give 152.
	/// </summary>
	private int GetLevelMileStone (int tileCount)
	{
		float milestone = 0;

		if (tileCount < 30)
			milestone = 30;
		else if (tileCount >= 30 && tileCount < 80)
			milestone = (2.5f * tileCount) - 45;
		else
			milestone = (2.5f * tileCount) - 50;

		return (int)milestone;
	}

	//-- 뒷배경 생성
	private List<Tile> GenerateRandomTileSet (List<Tile> _tiles, List<int> _tilePool, int randomCount)
	{
		// Works on listener-less copies of the unmatched placeholders, so the pairing can mark
		// tiles matched without touching the real board.
		List<Tile> tempList = new List<Tile> ();
		System.Random rnd = new System.Random ();

		//-- ?만 모아놓기
		foreach (Tile o in _tiles) {
			if (o.State == Tile.TileState.MATCHED || o.ImageIndex != 0)
				continue;
			
			Tile t = new Tile ();
			t.Init (o.ImageIndex, o.Ground, o.LayerIndex, null);
			tempList.Add (t);
		}

		// Matchability is judged among the placeholder copies only, by TileUtil.IsTileMatchable.
		foreach (Tile t in tempList) {
			t.SetMatchable (TileUtil.IsTileMatchable (tempList, t));
		}

		//--?가 들어갈 인덱스 추출 = 패 / 2
		List<int> randomIndices = GetRandomTileIndices (_tilePool, randomCount);

		int indiIndex = 0;
		List<int> indiList = new List<int> ();
		Dictionary<Tile, Tile> dicTileMatched = new Dictionary<Tile, Tile>();
		 
		// Each pass takes two matchable placeholders, gives both an image, marks them matched and
		// recomputes matchability for all copies. Pairs are therefore assigned in an order in
		// which they could be removed, and the loop ends once no matchable placeholder is left.
		while (tempList.FindAll(t=>t.State == Tile.TileState.MATCHABLE && t.ImageIndex == 0).Count > 0) {
			List<Tile> matchable = tempList.FindAll (t => t.State == Tile.TileState.MATCHABLE && t.ImageIndex == 0);

			Tile firstTile = null;
			Tile secondTile = null;

			// below Tiles 존재하는 경우 -> below tile만 고려한다
			if (matchable.FindAll (t => TileUtil.HasBelowTiles (tempList, t)).Count > 0) {
				// Tiles for which TileUtil.HasBelowTiles holds are preferred; with only one such
				// tile, its partner is another matchable tile.
				List<Tile> topTiles = matchable.FindAll (t => TileUtil.HasBelowTiles (tempList, t));
				int pickCount = topTiles.Count > 1 ? 2 : 1;
				indiList = Enumerable.Range (0, topTiles.Count).OrderBy (x => rnd.Next ()).Take (pickCount).ToList ();

				firstTile = topTiles [indiList [0]];
				if (pickCount == 2) {
					secondTile = topTiles [indiList [1]];
				} else {
					secondTile = matchable.Find (t => t != firstTile);
				}
			} else {
				// Otherwise two distinct matchable tiles are taken in random order; with just one,
				// the second stays null until the fallback below.
				indiList = Enumerable.Range (0, matchable.Count).OrderBy (x => rnd.Next ()).Take (2).ToList ();
				firstTile = matchable [indiList [0]];
				secondTile = indiList.Count > 1 ? matchable [indiList [1]] : null;
			}

			// A lone matchable tile is paired with any other tile left.
			if (secondTile == null)
				secondTile = tempList.Find (t => t != firstTile && t.State != Tile.TileState.MATCHED);

			Debugger.Assert (firstTile != secondTile);
			Debugger.Assert (firstTile != null);
			Debugger.Assert (secondTile != null);
		

			if(firstTile != null)
				firstTile.Shuffle (randomIndices[indiIndex]);

			// A season or flower image pairs with any member of its group, so the second tile gets
			// a random member of the first tile's group instead of the same index.
			if (IsSpecialIndex (randomIndices [indiIndex])) {

				int pickedValue = 0;
				if (seasonTiles.Contains (randomIndices [indiIndex])) {
					pickedValue = seasonTiles [UnityEngine.Random.Range (0, seasonTiles.Count)];
				} 
				else {
					pickedValue = flowerTiles [UnityEngine.Random.Range (0, flowerTiles.Count)];
				}

				if(secondTile != null)
					secondTile.Shuffle (pickedValue);

			} else {
				if (secondTile != null)
					secondTile.Shuffle (randomIndices [indiIndex]);
			}

			if(firstTile != null)
				firstTile.Matched ();

			if (secondTile != null)
				secondTile.Matched ();

			// Keys are first tiles, each matched once, so the dictionary holds every pair for the
			// swap pass below.
			dicTileMatched.Add (firstTile, secondTile);

			foreach (Tile t in tempList) {
				t.SetMatchable (TileUtil.IsTileMatchable (tempList, t));
			}

			// The image cursor advances only for a complete pair, keeping randomIndices in step
			// with the pairs made.
			if (firstTile != null && secondTile != null)
				indiIndex++;
		}

		//-- 경우 하나 빠진 최하단 타일 체크 
		for (int n = 0; n < tempList.Count; n++) {
			// For each tile where TileUtil.HasSameUpperTile holds, its pair trades images with the
			// pair of the first tile that TileUtil.IsTwoTileMatchable does not match with it; the
			// trade is skipped when that pair is incomplete.
			if (TileUtil.HasSameUpperTile (tempList, tempList [n])) {
				KeyValuePair<Tile, Tile> originalPair = TileUtil.FindTilePair (dicTileMatched, tempList [n]);
				Tile otherCurTile = tempList.Find (t => !TileUtil.IsTwoTileMatchable (tempList [n], t));
				KeyValuePair<Tile, Tile> otherPair = TileUtil.FindTilePair (dicTileMatched, otherCurTile);

				if (otherPair.Key == null || otherPair.Value == null)
					continue;
				
				//서로 자리바꿈.
				int originalKeyImage = originalPair.Key.ImageIndex;
				// Both original images are saved first, because the next two Shuffle calls
				// overwrite them.
				int originalValueImage = originalPair.Value.ImageIndex;
				originalPair.Key.Shuffle (otherPair.Key.ImageIndex);
				originalPair.Value.Shuffle (otherPair.Value.ImageIndex);
				otherPair.Key.Shuffle (originalKeyImage);
				otherPair.Value.Shuffle (originalValueImage);
			}
		}

		return tempList;
	}

	//랜덤하게 '패'가 들어갈 인덱스를 생성해서 리턴해준다
	private List<int> GetRandomTileIndices (List<int> _tilePool, int randomCount)
	{
		// Returns one image index per pair, randomCount / 2 in all. Example: randomCount 100 with
		// at least 10 levels cleared gives 2 flower or season pairs and 48 pool pairs, that is one
		// full pass of 40 plus 8 extra picks.
		List<int> tileIndexList = new List<int> ();

		// Flower and season pairs take 2% of the placeholders, truncated. Once 10 levels are
		// cleared the result is at least 1; before that it is 0.
		int flowerSeasonCount = (int)(randomCount * 0.02f);
		if (DataContainer<Data.Root>.Data.TotalClearedCount >= 10)
			flowerSeasonCount = flowerSeasonCount < 1 ? 1 : flowerSeasonCount;
		else
			flowerSeasonCount = 0;

		int tileCount = (randomCount / 2) - flowerSeasonCount;
		// Each pool index is used quotient times, and remainder extra picks come from the pool.
		// For 50 pairs and the 40-entry pool: one full pass plus 10 extra picks.
		int quotient = tileCount / _tilePool.Count;
		int remainder = tileCount % _tilePool.Count;

		for (int i = 0; i < quotient; i++) {
			tileIndexList.AddRange (_tilePool);
		}

		int picked = 0;
		// r advances only on an accepted pick, so rejected draws repeat until remainder values are
		// added.
		for (int r = 0; r < remainder; ) {
			picked = _tilePool[UnityEngine.Random.Range (0, _tilePool.Count)];

			// A value already drawn once beyond what the full passes gave it is skipped.
			if (tileIndexList.FindAll (i => i == picked).Count > quotient * _tilePool.FindAll (i => i == picked).Count) {
				continue;
			}

			tileIndexList.Add (picked);
			r++;
		}

		//-- 패의 계절/꽃 인덱스를 추가해준다. 
		int rndValue = UnityEngine.Random.Range (0, 2);
		for (int i = 0; i < flowerSeasonCount; i++) {
			if (rndValue % 2 == 0) {
				picked = flowerTiles [UnityEngine.Random.Range (0, flowerTiles.Count)];
			} else {
				picked = seasonTiles [UnityEngine.Random.Range (0, seasonTiles.Count)];
			}
			tileIndexList.Add (picked);
			rndValue++;
		}

		Debugger.Assert (tileIndexList.Count == randomCount / 2,
			packNum + "-" + levelNum + " : RandomCount(" + randomCount / 2 + ") != TileCount(" + tileIndexList.Count + ")");

		// 인덱스를 섞는다.
		for (int a = 0; a < tileIndexList.Count; a++) {
			int temp = tileIndexList [a];
			int rnd = UnityEngine.Random.Range (a, tileIndexList.Count);

			tileIndexList [a] = tileIndexList [rnd];
			tileIndexList [rnd] = temp;
		}

		return tileIndexList;
	}

	/// <summary>
	/// True for values in the season or flower groups, whose tiles pair within their group.
	/// </summary>
	private bool IsSpecialIndex (int index)
	{
		if (seasonTiles.Contains (index)) {
			return true;
		}

		if (flowerTiles.Contains (index)) {
			return true;
		}

		return false;
	}
	#endregion
}
