using UnityEngine;

namespace LevelEditor
{
	/// <summary>
	/// A tile in the level editor: its face Index and its place on the editor's board.
	/// </summary>
	public class Tile : MonoBehaviour
	{
		#region Variables (Serialize)

		[SerializeField]
		tk2dSlicedSprite tileImage;
		#endregion


		#region Properties

		/// <summary>
		/// Tile image index; the face shown is the "tile_" sprite of that index.
		/// </summary>
		public int Index { get; set; }

		/// <summary>
		/// Board position given to ResetTile: x, y and layer.
		/// </summary>
		public Vector3 Pos { get; private set; }
		#endregion


		#region Methods

		/// <summary>
		/// Puts the tile at pos on the editor's board and shows face Index.
		/// </summary>
		public void ResetTile(Vector3 pos, Camera cam)
		{
			Pos = pos;
			tileImage.SetSprite("tile_" + Index);
		}
		#endregion
	}
}
