// Stand-in for 2D Toolkit's UI items (tk2dUIItem, tk2dUIBaseItemControl, tk2dUIToggleButton): the
// press/release/click events of a touchable item. No touch input here: the host
// presses items through SimulateDown/SimulateUp/SimulateClick.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action<tk2dUIItem> OnClickUIItem;

	bool isPressed;

	/// <summary>
	/// A touch can reach the item: its object is active, the item enabled and its collider (if any)
	/// enabled.
	/// </summary>
	bool CanBeTouched
	{
		get
		{
			Collider hit = GetComponent<Collider>();
			return gameObject.activeInHierarchy && enabled && (hit == null || hit.enabled);
		}
	}

	/// <summary>Finger down on the item: OnDown. False if it cannot be touched.</summary>
	public bool SimulateDown()
	{
		if (!CanBeTouched)
			return false;
		isPressed = true;
		if (OnDown != null)
			OnDown();
		return true;
	}

	/// <summary>
	/// Finger lifted over the pressed item: OnUp, then OnClick and OnClickUIItem. False (nothing raised)
	/// if the item was not pressed.
	/// </summary>
	public bool SimulateUp()
	{
		if (!isPressed)
			return false;
		isPressed = false;
		if (OnUp != null)
			OnUp();
		if (OnClick != null)
			OnClick();
		if (OnClickUIItem != null)
			OnClickUIItem(this);
		return true;
	}

	/// <summary>A tap: SimulateDown then SimulateUp. False if the item cannot be touched.</summary>
	public bool SimulateClick()
	{
		return SimulateDown() && SimulateUp();
	}
}

/// <summary>Base of the controls driven by a tk2dUIItem.</summary>
public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

/// <summary>
/// Flips IsOn when its uiItem is clicked.
/// </summary>
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	[SerializeField] bool isOn = true;

	public bool IsOn
	{
		get { return isOn; }
		set { isOn = value; }
	}

	void OnEnable()
	{
		if (uiItem != null)
			uiItem.OnClick += ButtonClick;
	}

	void OnDisable()
	{
		if (uiItem != null)
			uiItem.OnClick -= ButtonClick;
	}

	void ButtonClick()
	{
		IsOn = !IsOn;
	}
}
