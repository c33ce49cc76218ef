/*
 * Board pointer callbacks: hover, press, and left or right release.
 */
using UnityEngine;

public interface IBoardInput
{
	void OnMouseHover(Vector3 location);
	void OnMouseDown(Vector3 location);
	void OnMouseLeftUp(Vector3 location);
	void OnMouseRightUp(Vector3 location);
}
