/*
 * Holds the state of a level-editor board: a 9 by 9 default size, a time value, lists of cells and
 * tiles, a position-to-tile map, and a cursor tile with its anchor. The interface callbacks carry
 * no logic, so its behaviour lives in the properties: Time flags the level as modified when it
 * changes, TileCount counts live tiles, and ChangeIndex records the palette choice.
 */
using System.Collections.Generic;

using PriveLio.Diagnostics;

using LevelEditor;
using UnityEngine;

/// <summary>
/// this is for the scene of editor
/// </summary>
public class EditorSceneHandler : MonoBehaviour, IHandlerBase, IGameScene, IBoardInput
{
    #region [ENUM]

    public enum ANCHOR { LB, RB, LT, RT, }

    #endregion


    #region [INSPECTOR-PROPERTY]
    [SerializeField] GameObject cellMold;
    [SerializeField] GameObject tileMold;
    [SerializeField] Transform root;
    [SerializeField] Camera cam;
    #endregion

    #region [MEMBER]

    Vector2 cellSize;
    tk2dCamera tk2dCam;

    List<Cell> board = new List<Cell>();
    List<Cell> cells = new List<Cell>();
    List<LevelEditor.Tile> tiles = new List<LevelEditor.Tile>();
    /// <summary>
    /// Keys are compared with Vector3.Equals, so a lookup only hits when all three float components
    /// match the stored position exactly.
    /// </summary>
    Dictionary<Vector3, LevelEditor.Tile> level = new Dictionary<Vector3, LevelEditor.Tile>();

    LevelEditor.Tile cursorTile;
    ANCHOR cursorAnchor;

    int _width = 9;
    int _height = 9;
    int _time = 0;

    #endregion

    #region [PROPERTY]

    public int Width
    {
        get { return _width; }
    }


    public int Height
    {
        get { return _height; }
    }


    public int Time
    {
        get { return _time; }
        // Only a different value raises IsModified; assigning the current time again leaves the
        // flag as it was, and this setter never clears it.
        set
        {
            if (value != _time)
                IsModified = true;

            _time = value;
        }
    }


    public int TileCount
    {
        get
        {
            // Counts tiles whose own GameObject is active and ignores inactive ones, so five tiles
            // with two deactivated give 3. It walks the whole list on every read.
            int count = 0;
            for (int i = 0; i < tiles.Count; i++)
            {
                if (tiles[i].gameObject.activeSelf)
                    count++;
            }
            return count;
        }
    }

    public bool IsModified { get; set; }
    public int LevelIndex { get; private set; }
    /// <summary>
    /// Tile image picked in the overlay's palette; the overlay sends it by name as "ChangeIndex".
    /// </summary>
    public int SelectedIndex { get; private set; }
    #endregion


    #region [MONO]
    private void Awake()
    {
    }


    void Update()
    {
    }
    #endregion

    #region [IHandlerBase]

    public void DoDataExchange()
    {
    }
    #endregion

    #region [IGameScene]

    public void OnEnterScene(object param)
    {
    }


    public void OnLeaveScene()
    {
    }
    #endregion

    #region [INTERFACE FUNCTION]
    public void OnMouseHover(Vector3 location)
    {

    }


    public void OnMouseDown(Vector3 location)
    {

    }


    public void OnMouseLeftUp(Vector3 location)
    {

    }


    public void OnMouseRightUp(Vector3 location)
    {

    }


    void ChangeIndex(int index)
    {
        SelectedIndex = index;
    }
    #endregion
}
