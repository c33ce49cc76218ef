/*
 * Builds a scrollable editor palette of 47 tiles stacked in one column and forwards the index of a
 * clicked tile to the current scene as a ChangeIndex message, while the space key shows or hides
 * the palette UI.
 */
using UnityEngine;
using Data;
using LevelEditor;

public class EditorOverlayHandler : MonoBehaviour, IHandlerBase, IUIOverlay
{
	#region Variables (Serialize)

	[SerializeField]
	GameObject tileMold;
	[SerializeField]
	GameObject ui;
	[SerializeField]
	Transform contents;
	[SerializeField]
	Camera cam;
	[SerializeField]
	tk2dUIScrollableArea scroll;
	
	#endregion


	#region MonoBehaviour

	void Awake()
	{
		// The Vector3 becomes a Vector2 here, dropping z; the column starts at (-1, -1.5) and each
		// later tile sits 2.5 units lower.
		Vector2 loc = new Vector3(-1.0f, -1.5f, 0.0f);

		for (int index = 0; index < 47; index++)
		{
			LevelEditor.Tile tile = (Instantiate(tileMold) as GameObject).GetComponent<LevelEditor.Tile>();
			tile.transform.parent = contents;
			tile.transform.localScale = Vector3.one * 0.5f; 

			tile.transform.localPosition = loc;
			tile.Index = index;
			tile.ResetTile(Vector3.one * index, cam);
			tile.GetComponent<tk2dUIItem>().OnClickUIItem += OnClickUIItem;

			loc.y -= 2.5f;
		}

		// After the loop loc.y is -1.5 - 47 * 2.5 = -119, so the scroll content length is 119.
		scroll.ContentLength = Mathf.Abs(loc.y);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Space))
		{
			ui.SetActive(!ui.activeSelf);
		}
	}
	#endregion


	#region DoDataExchange

	public void DoDataExchange ()
	{
	}
	#endregion


	#region Interface

	public void OnEnterUIOverlay(object param)
	{
	}

	public void OnLeaveUIOverlay()
	{
	}
	#endregion


	#region Event

	public void OnClickUIItem(tk2dUIItem item)
	{
		LevelEditor.Tile tile = item.GetComponent<LevelEditor.Tile>();
		// Sends the Index that Awake gave this tile as the ChangeIndex argument.
		Scene.CurrentScene().SendMessage("ChangeIndex", tile.Index);
	}
	#endregion
}
