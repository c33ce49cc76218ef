// Stand-in for 2D Toolkit's tk2dUIScrollableArea: keeps the content and visible lengths and the 0..1
// scroll position (0 = top); a change of position sends SendMessageOnScrollMethodName. No swiping here:
// the host scrolls by setting Value.
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public bool allowSwipeScrolling = true;
	public GameObject sendMessageTarget;
	public string SendMessageOnScrollMethodName = "";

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
			float v = contentLength > visibleAreaLength ? Mathf.Clamp(value, 0f, 1f) : 0f;
			if (v == percent)
				return;
			percent = v;
			if (sendMessageTarget != null && SendMessageOnScrollMethodName.Length > 0)
				sendMessageTarget.SendMessage(SendMessageOnScrollMethodName, this);
		}
	}
}
