// Stand-in for 2D Toolkit's tk2dUIScrollableArea: keeps the content and visible lengths and the 0..1
// scroll position (0 = top). No swiping here.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public bool allowSwipeScrolling = true;

	float contentLength, visibleAreaLength, percent;

	public float ContentLength
	{
		get { return contentLength; }
		set { contentLength = value; Value = percent; }
	}

	public float VisibleAreaLength
	{
		get { return visibleAreaLength; }
		set { visibleAreaLength = value; Value = percent; }
	}

	/// <summary>Scroll position, clamped to 0..1 and 0 while the content fits the visible area.</summary>
	public float Value
	{
		get { return percent; }
		set
		{
			percent = contentLength > visibleAreaLength ? Mathf.Clamp(value, 0f, 1f) : 0f;
		}
	}
}
