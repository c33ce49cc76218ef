using UnityEngine;
using System.Collections.Generic;
using PriveLio.Diagnostics;

/// <summary>
/// Pool of prefab instances by resource name: an abandoned instance is handed out again before a
/// new one is made.
/// </summary>
public static class BMPool
{
	#region Variables (static)

	/// <summary>
	/// Resource name of every instance the pool made.
	/// </summary>
	static Dictionary<GameObject, string> itemNames = new Dictionary<GameObject, string>();

	/// <summary>
	/// Abandoned instances by resource name, ready to be handed out again.
	/// </summary>
	static Dictionary<string, List<GameObject>> abandoned = new Dictionary<string, List<GameObject>>();
	#endregion


	#region Methods

	/// <summary>
	/// An instance of the prefab loaded from Resources under name, put under parent (keeping its
	/// local position, rotation and scale) and shown.
	/// </summary>
	public static GameObject GetItem(string name, Transform parent)
	{
		GameObject item = null;

		List<GameObject> free;
		if (abandoned.TryGetValue(name, out free))
		{
			// An instance destroyed along with its old parent is dropped.
			while (item == null && free.Count > 0)
			{
				item = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
			}
		}

		if (item == null)
		{
			Object prefab = Resources.Load(name);
			Debugger.Assert(prefab != null, "BMPool.GetItem - no prefab " + name);

			item = Object.Instantiate(prefab) as GameObject;
			item.name = name;
			itemNames[item] = name;
		}

		item.transform.SetParent(parent, false);
		item.SetActive(true);
		return item;
	}

	/// <summary>
	/// Hides the instance and keeps it for the next GetItem of its prefab.
	/// </summary>
	public static void Abandon(GameObject item)
	{
		string name;
		if (!itemNames.TryGetValue(item, out name))
		{
			Debugger.Assert(false, "BMPool.Abandon - not a pooled item " + item.name);
			return;
		}

		item.SetActive(false);

		List<GameObject> free;
		if (!abandoned.TryGetValue(name, out free))
		{
			free = new List<GameObject>();
			abandoned[name] = free;
		}
		if (!free.Contains(item))
		{
			free.Add(item);
		}
	}
	#endregion
}
