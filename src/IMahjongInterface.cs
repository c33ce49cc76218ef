using UnityEngine;

/// <summary>
/// Gets callbacks from the Mahjong board by tile position, not by tile object.
/// </summary>
public interface IMahjongInterface
{
	/// <summary>
	/// Execute Mahjong Script's Setup
	/// </summary>
	void OnSetup(Mahjong mahjong);

	/// <summary>
	/// 타일을 맞춘 경우 수행합니다.
	/// </summary>
	/// <param name="t1Pos">매칭된 첫 타일의 좌표 </param>
	/// <param name="t2Pos">매칭된 두번재 타일의 좌표 </param>
	void OnMatchTile(Vector3 t1Pos, Vector3 t2Pos);

	/// <summary>
	/// 구성 된 타일의 상태를 변경할 때 수행합니다.
	/// </summary>
	/// <param name="tilePos">Tile position.</param>
	/// <param name="isMatchable">If set to <c>true</c> is matchable.</param>
	void OnChangeTileState(Vector3 tilePos, bool isMatchable);

	/// <summary>
	/// 힌트 Usage를 사용할 시 수행합니다.
	/// </summary>
	/// <param name="t1Pos">Hint Tile position.</param>
	/// <param name="t2Pos">Target Tile position.</param>
	void OnUseHint(Vector3 t1Pos, Vector3 t2Pos);

	/// <summary>
	/// Shuffle Usage를 사용할 시 수행합니다.
	/// </summary>
	/// <param name="tilePos">Tile position.</param>
	/// <param name="imgIndex">Image index.</param>
	void OnShuffle(Vector3 tilePos, int imgIndex);

	/// <summary>
	/// 유저가 획득한 별 갯수가 변경될 때 수행합니다.
	/// </summary>
	/// <param name="starCount">Star count.</param>
	void OnStarCountChanged(int starCount);

	/// <summary>
	/// 승리 / 패배하였을 때 수행합니다.
	/// </summary>
    /// <param name="isWin">true is player win game false is player defeated</param>
    void OnGameOver(bool isWin);
}
