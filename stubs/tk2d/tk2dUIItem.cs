// Stand-in for 2D Toolkit's UI items (tk2dUIItem, tk2dUIBaseItemControl, tk2dUIToggleButton): the
// press/release/click events and SendMessage wiring of a touchable item. No touch input here: the host
// presses items through SimulateDown/SimulateUp/SimulateClick.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	/// <summary>Receiver of the SendMessageOn*MethodName messages (each sent with this item as argument).</summary>
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";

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

	/// <summary>Finger down on the item: OnDown, then the down message. False if it cannot be touched.</summary>
	public bool SimulateDown()
	{
		if (!CanBeTouched)
			return false;
		isPressed = true;
		if (OnDown != null)
			OnDown();
		DoSendMessage(SendMessageOnDownMethodName);
		return true;
	}

	/// <summary>
	/// Finger lifted over the pressed item: OnUp and the up message, then OnClick, OnClickUIItem and the
	/// click message. False (nothing raised) if the item was not pressed.
	/// </summary>
	public bool SimulateUp()
	{
		if (!isPressed)
			return false;
		isPressed = false;
		if (OnUp != null)
			OnUp();
		DoSendMessage(SendMessageOnUpMethodName);
		if (OnClick != null)
			OnClick();
		if (OnClickUIItem != null)
			OnClickUIItem(this);
		DoSendMessage(SendMessageOnClickMethodName);
		return true;
	}

	/// <summary>A tap: SimulateDown then SimulateUp. False if the item cannot be touched.</summary>
	public bool SimulateClick()
	{
		return SimulateDown() && SimulateUp();
	}

	void DoSendMessage(string methodName)
	{
		if (sendMessageTarget != null && methodName.Length > 0)
			sendMessageTarget.SendMessage(methodName, this);
	}
}

/// <summary>Base of the controls driven by a tk2dUIItem.</summary>
public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;

	/// <summary>Sends to the uiItem's sendMessageTarget, as tk2d does.</summary>
	protected void DoSendMessage(string methodName, object parameter)
	{
		GameObject target = uiItem != null ? uiItem.sendMessageTarget : null;
		if (target != null && methodName.Length > 0)
			target.SendMessage(methodName, parameter);
	}
}

/// <summary>
/// Flips IsOn when its uiItem is clicked, then sends SendMessageOnToggleMethodName with itself. Setting
/// IsOn from code sends nothing.
/// </summary>
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	[SerializeField] bool isOn = true;
	public string SendMessageOnToggleMethodName = "";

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
		DoSendMessage(SendMessageOnToggleMethodName, this);
	}
}
