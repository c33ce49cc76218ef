/*
 * Adds a per-level update to page callbacks, returning enablement as out.
 */
using UnityEngine;

public interface IScrollLevel : IScrollPage
{
	void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable);
}
