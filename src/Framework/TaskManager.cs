using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Coroutines and delayed work for code that has no MonoBehaviour of its own; they run on a
/// hidden object that lives as long as the game.
/// </summary>
public static class TaskManager
{
	#region Variables (static)

	static TaskRunner runner;
	#endregion


	#region Properties

	static TaskRunner Runner
	{
		get
		{
			if (runner == null)
			{
				GameObject go = new GameObject("TaskManager");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<TaskRunner>();
			}
			return runner;
		}
	}
	#endregion


	#region Methods

	public static Coroutine StartCoroutine(IEnumerator routine)
	{
		return Runner.StartCoroutine(routine);
	}

	/// <summary>
	/// Runs the action once, the given number of seconds from now.
	/// </summary>
	public static void DoSecondsAfter(Action action, float seconds)
	{
		Runner.StartCoroutine(CoDoSecondsAfter(action, seconds));
	}

	static IEnumerator CoDoSecondsAfter(Action action, float seconds)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}
	#endregion


	/// <summary>
	/// The behaviour the coroutines run on.
	/// </summary>
	class TaskRunner : MonoBehaviour
	{
	}
}
