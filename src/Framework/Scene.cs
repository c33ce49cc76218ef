using UnityEngine;
using System.Collections.Generic;
using PriveLio.Diagnostics;

/// <summary>
/// Scenes, popups and overlays. Each is a prefab loaded from Resources by its name the first time
/// it is asked for, then kept (hidden while not in use), so its objects survive between visits.
/// One scene is shown at a time; popups stack above it; overlays stay up until closed.
/// </summary>
public static class Scene
{
	#region Variables (static)

	static GameObject sceneRoot;
	static GameObject popupRoot;
	static GameObject overlayRoot;

	/// <summary>
	/// Every scene, popup and overlay made so far, by name.
	/// </summary>
	static Dictionary<string, GameObject> loaded = new Dictionary<string, GameObject>();

	static GameObject currentScene;

	/// <summary>
	/// Names of the scenes left by ChangeTo, the last one on top; Back returns to it.
	/// </summary>
	static List<string> history = new List<string>();

	/// <summary>
	/// Open popups, bottom first.
	/// </summary>
	static List<Popup> popups = new List<Popup>();

	static List<string> overlays = new List<string>();

	static bool isEscapeEnabled;
	#endregion


	#region Properties

	/// <summary>
	/// Android's back key (Escape) sends OnEscape to the top popup, else to the scene.
	/// </summary>
	public static bool EnableAndroidEscapeEvent
	{
		get { return isEscapeEnabled; }
		set
		{
			Prepare();
			isEscapeEnabled = value;
		}
	}

	/// <summary>
	/// The camera of the scene shown.
	/// </summary>
	public static Camera SceneCamera
	{
		get { return currentScene != null ? currentScene.GetComponentInChildren<Camera>() : null; }
	}

	/// <summary>
	/// Message of the lock in force, null while input is free.
	/// </summary>
	public static string LockText { get; private set; }

	public static bool IsLocked
	{
		get { return LockText != null; }
	}

	/// <summary>
	/// Names of the open popups, bottom first.
	/// </summary>
	public static string[] PopupNames
	{
		get { return popups.ConvertAll(popup => popup.name).ToArray(); }
	}
	#endregion


	#region Scene

	/// <summary>
	/// Leaves the scene shown and enters sceneName. Its OnEnterScene gets null for no argument,
	/// the argument itself for one, and the arguments as object[] for more.
	/// </summary>
	public static void ChangeTo(string sceneName, params object[] args)
	{
		Prepare();
		if (currentScene != null && currentScene.name != sceneName)
		{
			history.Add(currentScene.name);
		}
		Enter(sceneName, ToParam(args));
	}

	/// <summary>
	/// Returns to the scene left before this one, handing it the arguments as ChangeTo does.
	/// </summary>
	public static void Back(params object[] args)
	{
		Prepare();
		Debugger.Assert(history.Count > 0, "Scene.Back - no previous scene");
		if (history.Count == 0)
			return;

		string sceneName = history[history.Count - 1];
		history.RemoveAt(history.Count - 1);
		Enter(sceneName, ToParam(args));
	}

	/// <summary>
	/// The scene shown, named after it; null before the first one.
	/// </summary>
	public static GameObject CurrentScene()
	{
		return currentScene;
	}

	static void Enter(string sceneName, object param)
	{
		if (currentScene != null)
		{
			currentScene.GetComponent<IGameScene>().OnLeaveScene();
			currentScene.SetActive(false);
		}

		currentScene = Load(sceneName, sceneRoot);
		currentScene.SetActive(true);
		currentScene.GetComponent<IGameScene>().OnEnterScene(param);
	}

	static object ToParam(object[] args)
	{
		if (args == null || args.Length == 0)
			return null;

		return args.Length == 1 ? args[0] : args;
	}
	#endregion


	#region Popup

	/// <summary>
	/// Opens the popup above the others. onClose gets the result ClosePopup is given. A popup
	/// already open stays as it is.
	/// </summary>
	public static void ShowPopup(string popupName, object param = null, Callback<object> onClose = null)
	{
		Prepare();
		if (IsPopupOpen(popupName))
			return;

		GameObject popup = Load(popupName, popupRoot);
		popups.Add(new Popup { name = popupName, gameObject = popup, onClose = onClose });

		popup.SetActive(true);
		popup.GetComponent<IPopupWnd>().OnEnterPopup(param);
	}

	/// <summary>
	/// Closes the popup wherever it is in the stack, then hands result to its callback (which may
	/// open or close other popups).
	/// </summary>
	public static void ClosePopup(string popupName, object result = null)
	{
		Popup popup = popups.Find(open => open.name == popupName);
		if (popup == null)
			return;

		popup.gameObject.GetComponent<IPopupWnd>().OnLeavePopup();
		popup.gameObject.SetActive(false);
		popups.Remove(popup);

		if (popup.onClose != null)
		{
			popup.onClose(result);
		}
	}

	public static bool IsPopupOpen(string popupName)
	{
		return popups.Exists(open => open.name == popupName);
	}

	/// <summary>
	/// The popup on top, or null when none is open.
	/// </summary>
	public static GameObject CurrentPopup()
	{
		return popups.Count > 0 ? popups[popups.Count - 1].gameObject : null;
	}
	#endregion


	#region Overlay

	public static void ShowOverlay(string overlayName, object param)
	{
		Prepare();
		GameObject overlay = Load(overlayName, overlayRoot);
		if (!overlays.Contains(overlayName))
		{
			overlays.Add(overlayName);
		}

		overlay.SetActive(true);
		overlay.GetComponent<IUIOverlay>().OnEnterUIOverlay(param);
	}

	public static void CloseOverlay(string overlayName)
	{
		if (!overlays.Remove(overlayName))
			return;

		GameObject overlay = loaded[overlayName];
		overlay.GetComponent<IUIOverlay>().OnLeaveUIOverlay();
		overlay.SetActive(false);
	}
	#endregion


	#region Message

	/// <summary>
	/// Sends the message, like GameObject.SendMessage, to the open scene, popup or overlay that
	/// holds a T.
	/// </summary>
	public static void SendMessage<T>(string methodName, object arg = null) where T : Component
	{
		List<GameObject> open = new List<GameObject>();
		if (currentScene != null)
		{
			open.Add(currentScene);
		}
		open.AddRange(popups.ConvertAll(popup => popup.gameObject));
		open.AddRange(overlays.ConvertAll(name => loaded[name]));

		foreach (GameObject holder in open)
		{
			T target = holder.GetComponentInChildren<T>();
			if (target == null)
				continue;

			if (arg == null)
				target.gameObject.SendMessage(methodName);
			else
				target.gameObject.SendMessage(methodName, arg);
			return;
		}
	}

	/// <summary>
	/// Blocks input, the message telling why (e.g. "Loading...").
	/// </summary>
	public static void Lock(string text)
	{
		LockText = text ?? string.Empty;
	}

	public static void Unlock()
	{
		LockText = null;
	}
	#endregion


	#region Loading

	/// <summary>
	/// The object named name, made from its prefab under root on first use.
	/// </summary>
	static GameObject Load(string name, GameObject root)
	{
		GameObject go;
		if (loaded.TryGetValue(name, out go) && go != null)
			return go;

		Object prefab = Resources.Load(name);
		Debugger.Assert(prefab != null, "Scene.Load - no prefab " + name);

		go = Object.Instantiate(prefab) as GameObject;
		go.name = name;
		go.transform.SetParent(root.transform, false);
		loaded[name] = go;
		return go;
	}

	/// <summary>
	/// Makes the roots the scenes, popups and overlays live under, kept across Unity scene loads,
	/// and the listener for the back key.
	/// </summary>
	static void Prepare()
	{
		if (sceneRoot != null)
			return;

		sceneRoot = CreateRoot("_SceneRoot");
		popupRoot = CreateRoot("_PopupRoot");
		overlayRoot = CreateRoot("_OverlayRoot");
		sceneRoot.AddComponent<EscapeListener>();

		loaded.Clear();
		history.Clear();
		popups.Clear();
		overlays.Clear();
		currentScene = null;
		LockText = null;
	}

	static GameObject CreateRoot(string name)
	{
		GameObject root = new GameObject(name);
		root.tag = name;
		Object.DontDestroyOnLoad(root);
		return root;
	}
	#endregion


	/// <summary>
	/// An open popup and the callback waiting for its result.
	/// </summary>
	class Popup
	{
		public string name;
		public GameObject gameObject;
		public Callback<object> onClose;
	}


	/// <summary>
	/// Watches the back key every frame.
	/// </summary>
	class EscapeListener : MonoBehaviour
	{
		void Update()
		{
			if (!isEscapeEnabled || IsLocked || !Input.GetKeyDown(KeyCode.Escape))
				return;

			GameObject target = CurrentPopup();
			if (target == null)
			{
				target = currentScene;
			}
			if (target != null)
			{
				target.SendMessage("OnEscape", null, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
