using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Horizontal pager. Pages sit PageGap apart and the content slides to the current one; only the
/// current page stays shown once a slide ends. The pager builds its own pages, each holding
/// packageWidth x packageHeight level slots made from the levelPrefab resource, unless the screen
/// supplies its pages in customPages. Its listener is the IScrollPage of the screen holding it;
/// a slide started by GoToNextPage/GoToPrevPage ends by sending it OnCompleteSwipe.
/// </summary>
public class tk2dUIScrollPage : MonoBehaviour
{
	#region Variables (Serialize)

	/// <summary>
	/// Level slots per row and per column of a page.
	/// </summary>
	public int packageWidth = 1;
	public int packageHeight = 1;

	/// <summary>
	/// Pages supplied by the screen, all under one parent; when empty the pager builds its own.
	/// </summary>
	public GameObject[] customPages = new GameObject[0];

	/// <summary>
	/// Parent of the pager's own pages; it slides along x.
	/// </summary>
	[SerializeField] Transform pageRoot;

	/// <summary>
	/// Pooled prefab of a level slot; with none, pages hold no slots.
	/// </summary>
	[SerializeField] string levelPrefab = "";
	[SerializeField] Vector2 levelGap = new Vector2(1.5f, 1.5f);
	[SerializeField] int pageCount = 1;
	[SerializeField] float pageGap = 10f;
	[SerializeField] float swipeTime = 0.3f;
	#endregion


	#region Variables

	List<GameObject> pages = new List<GameObject>();
	List<GameObject[]> levels = new List<GameObject[]>();
	int pageIndex;

	/// <summary>
	/// The slide running was started by GoToNextPage/GoToPrevPage, so its end is reported with
	/// OnCompleteSwipe.
	/// </summary>
	bool isSwiping;
	#endregion


	#region Properties

	public int PageCount
	{
		get { return pageCount; }
		set
		{
			pageCount = value;
			if (pageIndex >= pageCount)
			{
				pageIndex = pageCount > 0 ? pageCount - 1 : 0;
			}
		}
	}

	public int PageIndex
	{
		get { return pageIndex; }
	}

	public float PageGap
	{
		get { return pageGap; }
	}

	Transform Content
	{
		get { return customPages.Length > 0 ? customPages[0].transform.parent : pageRoot; }
	}

	IScrollPage Listener
	{
		get
		{
			for (Transform tr = transform.parent; tr != null; tr = tr.parent)
			{
				IScrollPage listener = tr.GetComponent<IScrollPage>();
				if (listener != null)
					return listener;
			}
			return null;
		}
	}
	#endregion


	#region Methods

	/// <summary>
	/// Shows page index, refreshing it first; the listener hears OnChangedPage when the page is a
	/// different one.
	/// </summary>
	public void ChangePage(int index, bool willAnimate, float duration = 0.3f)
	{
		Slide(index, willAnimate, duration, false);
	}

	public void GoToNextPage()
	{
		Slide(pageIndex + 1, true, swipeTime, true);
	}

	public void GoToPrevPage()
	{
		Slide(pageIndex - 1, true, swipeTime, true);
	}

	/// <summary>
	/// A slide past the first or last page stays where it is, but still ends (and reports) after
	/// its time.
	/// </summary>
	void Slide(int index, bool willAnimate, float duration, bool swipe)
	{
		if (pageCount <= 0)
			return;

		// A slide still running ends first.
		HOTween.Complete(Content);
		isSwiping = swipe;

		int prevIndex = pageIndex;
		pageIndex = index < 0 ? 0 : (index >= pageCount ? pageCount - 1 : index);

		GameObject page = GetPage(pageIndex);
		page.SetActive(true);
		UpdatePage(pageIndex);

		IScrollPage listener = Listener;
		if (listener != null && prevIndex != pageIndex)
		{
			listener.OnChangedPage(this, page, pageIndex);
		}

		Vector3 position = Content.localPosition;
		position.x = -pageIndex * pageGap;

		if (willAnimate)
		{
			HOTween.To(Content, duration, new TweenParms().Prop("localPosition", position).Ease(EaseType.EaseOutSine).OnComplete(OnSlideEnd));
		}
		else
		{
			Content.localPosition = position;
			OnSlideEnd();
		}
	}

	void OnSlideEnd()
	{
		GameObject[] all = customPages.Length > 0 ? customPages : pages.ToArray();
		for (int i = 0; i < all.Length; i++)
		{
			all[i].SetActive(i == pageIndex);
		}

		if (isSwiping)
		{
			isSwiping = false;

			IScrollPage listener = Listener;
			if (listener != null)
			{
				((Component)listener).gameObject.SendMessage("OnCompleteSwipe", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>
	/// Tells the listener to refresh the page, then asks it for each level slot of the page
	/// (levelIndex counts from the first page's first slot) whether the slot is shown.
	/// </summary>
	void UpdatePage(int index)
	{
		IScrollPage listener = Listener;
		if (listener == null)
			return;

		listener.OnUpdatePage(this, GetPage(index), index);

		IScrollLevel levelListener = listener as IScrollLevel;
		if (levelListener == null || customPages.Length > 0)
			return;

		GameObject[] slots = levels[index];
		for (int slot = 0; slot < slots.Length; slot++)
		{
			bool enable;
			levelListener.OnUpdateLevel(this, slots[slot], index, index * slots.Length + slot, out enable);
			slots[slot].SetActive(enable);
		}
	}

	GameObject GetPage(int index)
	{
		if (customPages.Length > 0)
			return customPages[index];

		while (pages.Count <= index)
		{
			CreatePage(pages.Count);
		}
		return pages[index];
	}

	/// <summary>
	/// A page at index * PageGap with its level slots in a grid centred on it, filled row by row
	/// from the top left.
	/// </summary>
	void CreatePage(int index)
	{
		GameObject page = new GameObject("page" + index);
		page.transform.SetParent(pageRoot, false);
		page.transform.localPosition = new Vector3(index * pageGap, 0f, 0f);

		int slotCount = string.IsNullOrEmpty(levelPrefab) ? 0 : packageWidth * packageHeight;
		GameObject[] slots = new GameObject[slotCount];
		for (int slot = 0; slot < slotCount; slot++)
		{
			slots[slot] = BMPool.GetItem(levelPrefab, page.transform);
			slots[slot].transform.localPosition = new Vector3(
				(slot % packageWidth - (packageWidth - 1) * 0.5f) * levelGap.x,
				((packageHeight - 1) * 0.5f - slot / packageWidth) * levelGap.y,
				0f);
		}

		pages.Add(page);
		levels.Add(slots);
	}
	#endregion
}
