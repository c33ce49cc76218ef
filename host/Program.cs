// The host: plays Unity's part for the game. It loads the first scene, ticks frames, reads one
// command a line from standard input and prints what is on screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	const float SETTLE_SECONDS = 0.5f;

	public static int Main(string[] args)
	{
		string data = Setting(args, "--data", "MAHJONG_DATA") ?? Path.Combine(Path.GetTempPath(), "mahjong");
		string version = Setting(args, "--version", "MAHJONG_VERSION") ?? "1.0";
		Directory.CreateDirectory(data);
		EngineHost.Configure(AppContext.BaseDirectory, data, version);
		Assets.Register();

		// The start passes through its Unity scenes in a few frames: each screen met is printed.
		EngineHost.Frame += PrintStart;
		EngineHost.LoadScene("Empty");
		EngineHost.Tick(2f);
		EngineHost.Frame -= PrintStart;

		string line;
		while (!EngineHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			try
			{
				Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
			}
			catch (Exception e)
			{
				Console.WriteLine("[host] " + (e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message);
			}
		}
		if (!EngineHost.QuitRequested)
			EngineHost.SendApplicationQuit();
		Console.WriteLine("[host] ended");
		return 0;
	}

	static string startScreen;

	/// <summary>
	/// The Unity scene's root objects and the UI texts shown, when they change.
	/// </summary>
	static void PrintStart()
	{
		string screen = string.Join(" ", EngineHost.Roots.Where(r => r.activeInHierarchy && !r.name.StartsWith("_")).Select(r => r.name))
			+ string.Concat(Shown<UnityEngine.UI.Text>().Select(t => " \"" + t.text + "\""));
		if (screen != startScreen)
			Console.WriteLine("[host] start: " + (startScreen = screen));
	}

	static string Setting(string[] args, string flag, string env)
	{
		int at = Array.IndexOf(args, flag);
		return at >= 0 && at + 1 < args.Length ? args[at + 1] : Environment.GetEnvironmentVariable(env);
	}

	/// <summary>
	/// The screens that nothing in the game opens, by the command that opens them; the rest are reached through the game's buttons.
	/// </summary>
	static readonly Dictionary<string, string[]> openedByName = new Dictionary<string, string[]>
	{
		{ "scene", new[] { "QuestScene", "DailyScene", "EditorScene" } },
		{ "popup", new[] { "PushAlarmPopup", "CoinSystemNoticePopup", "DailyAlarmPopup" } },
		{ "overlay", new[] { "EditorOverlay" } },
	};

	static void Run(string[] cmd)
	{
		if (cmd.Length == 0 || cmd[0].StartsWith("#"))
			return;
		string[] names;
		if (openedByName.TryGetValue(cmd[0], out names) && !names.Contains(cmd[1]))
		{
			Console.WriteLine("[host] a button of the game leads to " + cmd[1]);
			return;
		}
		switch (cmd[0])
		{
		case "tap": Tap(cmd[1], cmd.Length > 2 ? cmd[2] : null); break;
		case "tile": TapTile(int.Parse(cmd[1]), int.Parse(cmd[2]), int.Parse(cmd[3])); break;
		case "item": TapItem(cmd[1], int.Parse(cmd[2]), cmd.Length > 3 ? cmd[3] : null); break;
		case "key": EngineHost.PressKey(cmd[1] == "space" ? KeyCode.Space : KeyCode.Escape); break;
		case "wait": EngineHost.Tick(float.Parse(cmd[1], System.Globalization.CultureInfo.InvariantCulture)); return;
		case "pause": EngineHost.SendApplicationPause(true); break;
		case "resume": EngineHost.SendApplicationPause(false); break;
		case "scene": Scene.ChangeTo(cmd[1], cmd.Skip(2).Select(Arg).ToArray()); break;
		case "load": UnityEngine.SceneManagement.SceneManager.LoadScene(cmd[1]); break;
		case "popup": Scene.ShowPopup(cmd[1], cmd.Length > 2 ? PopupArg(cmd[1], cmd[2]) : null, r => Console.WriteLine("[host] " + cmd[1] + " closed: " + (r ?? "null"))); break;
		case "overlay": Scene.ShowOverlay(cmd[1], null); break;
		case "show": Show(); return;
		case "board": Board(); return;
		case "quit": EngineHost.SendApplicationQuit(); Environment.Exit(0); return;
		default: Console.WriteLine("[host] unknown command " + cmd[0]); return;
		}
		EngineHost.Tick(SETTLE_SECONDS);
	}

	static object Arg(string text)
	{
		int value;
		return int.TryParse(text, out value) ? (object)value : text;
	}

	// A push message is the push service's to build; every other popup takes a plain value.
	static object PopupArg(string popup, string text)
	{
		return popup == "PushAlarmPopup" ? new PriveLio.ControlCenter.Msg { item = text } : Arg(text);
	}

	#region Input

	/// <summary>
	/// Sends the click message a button of the top popup (else the scene and its overlays) would send.
	/// With an object name, that child is the button: a toggle flips first and is handed to the method.
	/// </summary>
	static void Tap(string method, string objectName)
	{
		GameObject popup = Scene.CurrentPopup();
		IEnumerable<GameObject> targets = popup != null ? new[] { popup } : EngineHost.Roots.Where(r => r.activeInHierarchy);
		foreach (GameObject target in targets)
		{
			GameObject button = objectName == null ? null : Descendants(target).FirstOrDefault(g => g.name == objectName);
			if (objectName != null && button == null)
				continue;
			foreach (MonoBehaviour behaviour in target.GetComponentsInChildren<MonoBehaviour>())
			{
				MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (info == null)
					continue;
				tk2dUIToggleButton toggle = button != null ? button.GetComponent<tk2dUIToggleButton>() : null;
				if (toggle != null)
					toggle.IsOn = !toggle.IsOn;
				Invoke(behaviour, info, button ?? behaviour.gameObject);
				return;
			}
		}
		Console.WriteLine("[host] nothing on screen answers " + method);
	}

	static void TapTile(int x, int y, int layer)
	{
		TileUI tile = Shown<TileUI>().FirstOrDefault(t => t.X == x && t.Y == y && t.Z == layer);
		if (tile == null)
		{
			Console.WriteLine("[host] no tile at " + x + " " + y + " " + layer);
			return;
		}
		tile.OnClickTile(tile.GetComponent<tk2dUIItem>());
		// A blocked tile and the tiles that block it shake for a moment.
		EngineHost.Tick();
		string shaking = string.Join(", ", Shown<TileUI>().Where(t => Mathf.Abs(t.transform.localRotation.z) > 0.001f).Select(t => t.X + " " + t.Y + " " + t.Z));
		if (shaking.Length > 0)
			Console.WriteLine("[host] shaking: " + shaking);
	}

	static void TapItem(string typeName, int index, string method)
	{
		MonoBehaviour item = Shown<MonoBehaviour>().Where(b => b.GetType().Name == typeName).ElementAtOrDefault(index);
		if (item == null)
		{
			Console.WriteLine("[host] no " + typeName + " " + index);
			return;
		}
		// A switched-off collider takes no touch.
		Collider hit = item.GetComponent<Collider>();
		if (hit != null && !hit.enabled)
		{
			Console.WriteLine("[host] " + typeName + " " + index + " takes no touch");
			return;
		}
		MethodInfo info = item.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => method != null ? m.Name == method : m.Name.StartsWith("OnClick"));
		if (info == null && item.GetComponent<tk2dUIItem>() != null)
			item.GetComponent<tk2dUIItem>().SimulateClick();
		else
			Invoke(item, info, item.gameObject);
	}

	static void Invoke(MonoBehaviour behaviour, MethodInfo info, GameObject argSource)
	{
		ParameterInfo[] parameters = info.GetParameters();
		object[] args = parameters.Select(p => typeof(Component).IsAssignableFrom(p.ParameterType)
			? (object)argSource.GetComponent(p.ParameterType) : null).ToArray();
		info.Invoke(behaviour, args);
	}
	#endregion


	#region Screen

	static IEnumerable<GameObject> Descendants(GameObject root)
	{
		yield return root;
		foreach (Transform child in root.transform)
			foreach (GameObject go in Descendants(child.gameObject))
				yield return go;
	}

	static IEnumerable<T> Shown<T>() where T : Component
	{
		return EngineHost.Roots.SelectMany(Descendants).Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());
	}

	/// <summary>
	/// Prints the scene, the popup stack and every text and sprite now shown (the board's tiles aside).
	/// </summary>
	static void Show()
	{
		GameObject scene = Scene.CurrentScene();
		Console.WriteLine("scene: " + (scene != null ? scene.name : "-"));
		Console.WriteLine("popups: " + string.Join(" > ", Scene.PopupNames));
		Console.WriteLine("sound: music " + (BMSoundHelper.EnableBGM ? "on" : "off") + ", effects " + (BMSoundHelper.EnableSFX ? "on" : "off"));
		foreach (GameObject root in EngineHost.Roots.Where(r => r.activeInHierarchy))
			Print(root, root.name);
	}

	static void Print(GameObject go, string path)
	{
		if (!go.activeInHierarchy || go.GetComponent<TileUI>() != null)
			return;
		tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
		if (text != null && !string.IsNullOrEmpty(text.text))
			Console.WriteLine("  text " + path + ": " + text.text.Replace("\n", "\\n"));
		tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
		if (sprite != null && !string.IsNullOrEmpty(sprite.CurrentSpriteName))
			Console.WriteLine("  sprite " + path + ": " + sprite.CurrentSpriteName);
		tk2dUIToggleButton toggle = go.GetComponent<tk2dUIToggleButton>();
		if (toggle != null)
			Console.WriteLine("  toggle " + path + ": " + (toggle.IsOn ? "on" : "off"));
		foreach (Transform child in go.transform)
			Print(child.gameObject, path + "/" + child.name);
	}

	/// <summary>
	/// Prints the camera zoom and where the board sits, then the tiles: grid position, layer, face, whether they can be picked, hinted, selected and dimmed.
	/// </summary>
	static void Board()
	{
		FieldInfo tileField = typeof(TileUI).GetField("tile", BindingFlags.Instance | BindingFlags.NonPublic);
		FieldInfo maskField = typeof(TileUI).GetField("mask", BindingFlags.Instance | BindingFlags.NonPublic);
		FieldInfo selectedField = typeof(TileUI).GetField("isSelected", BindingFlags.Instance | BindingFlags.NonPublic);
		foreach (UIController controller in Shown<UIController>())
		{
			Vector3 at = ((Transform)typeof(UIController).GetField("boardRoot", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller)).localPosition;
			Console.WriteLine("camera zoom " + controller.tk2dCam.ZoomFactor.ToString("0.00") + ", board at " + at.x.ToString("0.00") + " " + at.y.ToString("0.00"));
		}
		foreach (TileUI ui in Shown<TileUI>().OrderBy(t => t.Z).ThenBy(t => t.Y).ThenBy(t => t.X))
		{
			Tile tile = (Tile)tileField.GetValue(ui);
			Console.WriteLine("tile " + ui.X + " " + ui.Y + " " + ui.Z + " face " + tile.ImageIndex + " " + tile.State
				+ (ui.IsHintOn ? " hint" : "") + ((bool)selectedField.GetValue(ui) ? " selected" : "") + (!ui.IsHintOn && ((Component)maskField.GetValue(ui)).gameObject.activeSelf ? " dim" : ""));
		}
	}
	#endregion
}
