/*
 * Callbacks for a tk2dUIScrollPage when a page changes or needs updating.
 */
using UnityEngine;

public interface IScrollPage
{
	void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
	void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}
