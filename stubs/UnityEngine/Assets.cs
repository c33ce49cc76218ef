// Stand-in for UnityEngine's Resources, TextAsset, Application, AsyncOperation, SceneManager and PlayerPrefs
// (kept in a plain text file under Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		readonly string file;

		internal TextAsset(string file)
		{
			this.file = file;
			name = Path.GetFileNameWithoutExtension(file);
		}

		/// <summary>
		/// Reads the file again on each access, so edits made after loading show up; Unity's
		/// TextAsset keeps the content it was loaded with.
		/// </summary>
		public string text { get { return File.ReadAllText(file); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		/// <summary>The prefab registered under the path (built once, as an asset), else a file <dataPath>/Resources/<path>.* as a TextAsset, else null.</summary>
		public static Object Load(string path)
		{
			Object asset;
			if (loaded.TryGetValue(path, out asset))
				return asset;
			Func<GameObject> build;
			if (EngineHost.prefabs.TryGetValue(path, out build))
				asset = EngineHost.BuildAsset(build);
			else
			{
				string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path));
				string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
				asset = file != null ? new TextAsset(file) : null;
			}
			return loaded[path] = asset;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
	}

	public enum SystemLanguage { English = 10, Korean = 23 }

	public static class Application
	{
		/// <summary>
		/// The program's own base folder, not a project's Assets or Data folder as in Unity;
		/// Resources.Load looks for files beneath it.
		/// </summary>
		public static string dataPath { get; internal set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
		public static string persistentDataPath { get; internal set; }
		public static string version { get; internal set; }
		/// <summary>
		/// Always English here, whatever the machine's settings; Unity reports the device's
		/// language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			var operation = new AsyncOperation(levelName);
			EngineHost.loading.Add(operation);
			return operation;
		}

		/// <summary>
		/// Only sets a flag and returns at once; Unity's player stops running.
		/// </summary>
		public static void Quit() { EngineHost.QuitRequested = true; }
	}

	/// <summary>A scene loading in the background: progress rises to 0.9 over three frames, then the scene activates once allowed.</summary>
	public sealed class AsyncOperation : YieldInstruction
	{
		readonly string sceneName;

		internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }

		public float progress { get; private set; }
		public bool allowSceneActivation { get; set; } = true;

		internal void Advance()
		{
			if (progress < 0.9f)
				progress = Math.Min(0.9f, progress + 0.3f);
			else if (allowSceneActivation)
			{
				EngineHost.loading.Remove(this);
				progress = 1f;
				EngineHost.LoadScene(sceneName);
			}
		}
	}

	/// <summary>
	/// Values by key, loaded from the file on first use and written back at the end of a frame after a
	/// change, on Save and on exit. A line is a type letter, the key and the value, tab-separated and escaped.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static bool dirty;

		/// <summary>
		/// One text file under persistentDataPath, whereas Unity keeps PlayerPrefs in the registry,
		/// a plist or a prefs file, depending on the platform.
		/// </summary>
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, object>();
					if (File.Exists(FilePath))
						foreach (string line in File.ReadAllLines(FilePath))
						{
							string[] parts = line.Split('\t');
							string text = Unescape(parts[2]);
							values[Unescape(parts[1])] = parts[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture) : (object)text;
						}
					AppDomain.CurrentDomain.ProcessExit += (sender, e) => Flush();
				}
				return values;
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			object value;
			return Values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			dirty = true;
		}

		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static void Save()
		{
			dirty = true;
			Flush();
		}

		internal static void Flush()
		{
			if (!dirty || values == null)
				return;
			dirty = false;
			var text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in values)
			{
				string value = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
				text.Append(pair.Value is int ? "i" : "s").Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, text.ToString());
		}

		static string Escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string text)
		{
			var result = new StringBuilder();
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && ++i < text.Length)
					c = text[i] == 't' ? '\t' : text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i];
				result.Append(c);
			}
			return result.ToString();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { EngineHost.LoadScene(sceneName); }
	}
}
