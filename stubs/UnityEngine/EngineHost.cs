// Stand-in for Unity's player loop: the host-facing frame driver (EngineHost), message dispatch by name,
// the serialized-reference fill, scenes and prefabs, plus Time and Input which the loop advances.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		internal static int assetDepth;
		static bool inFrame, quitSent;
		static string pendingScene;

		public static float FrameStep = 1f / 30f;
		public static event Action Frame;
		public static bool QuitRequested { get; internal set; }

		/// <summary>Live root objects: the loaded scene's and the DontDestroyOnLoad ones.</summary>
		public static IEnumerable<GameObject> Roots { get { return objects.Where(go => go.transform.parent == null).ToList(); } }

		public static void RegisterPrefab(string path, Func<GameObject> build) { prefabs[path] = build; }
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void Configure(string dataPath, string persistentDataPath, string version)
		{
			Application.dataPath = dataPath.TrimEnd('/', '\\');
			Application.persistentDataPath = persistentDataPath;
			Application.version = version;
		}

		/// <summary>Destroys the scene's roots (not the DontDestroyOnLoad ones) and builds the named scene; during a frame, at its end.</summary>
		public static void LoadScene(string name)
		{
			if (!scenes.ContainsKey(name))
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
			else if (inFrame)
				pendingScene = name;
			else
			{
				foreach (GameObject root in Roots)
					if (!root.dontDestroyOnLoad)
						DestroyNow(root);
				scenes[name]();
			}
		}

		public static void PressKey(KeyCode key) { Input.pressed.Add(key); }

		#region Frames

		public static void Tick(float seconds)
		{
			for (int frames = (int)Math.Ceiling(seconds / FrameStep - 1e-4); frames > 0 && !QuitRequested; frames--)
				Tick();
		}

		/// <summary>
		/// One frame: time and keys advance, loading scenes progress, Start for new behaviours, Update,
		/// coroutines, the Frame event; then destroyed objects go, a requested scene loads and prefs are written.
		/// </summary>
		public static void Tick()
		{
			Time.frameCount++;
			Time.deltaTime = FrameStep;
			Time.now += FrameStep;
			Time.realtimeSinceStartup += FrameStep;
			Input.NextFrame();
			inFrame = true;
			try
			{
				foreach (AsyncOperation operation in loading.ToArray())
					operation.Advance();
				foreach (MonoBehaviour behaviour in live.ToArray())
					if (!behaviour.started && Runs(behaviour))
					{
						behaviour.started = true;
						Call(behaviour, "Start");
					}
				foreach (MonoBehaviour behaviour in live.ToArray())
					if (behaviour.started && Runs(behaviour))
						Call(behaviour, "Update");
				Coroutine.Resume();
				if (Frame != null)
					Frame();
			}
			finally
			{
				inFrame = false;
			}
			foreach (Object obj in destroyQueue.ToArray())
				DestroyNow(obj);
			destroyQueue.Clear();
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
			if (QuitRequested && !quitSent)
				SendApplicationQuit();
			PlayerPrefs.Flush();
		}

		static bool Runs(MonoBehaviour behaviour) { return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.alive; }

		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour behaviour in live.ToArray())
				if (Runs(behaviour))
					Call(behaviour, "OnApplicationPause", paused, true);
			PlayerPrefs.Flush();
		}

		public static void SendApplicationQuit()
		{
			quitSent = true;
			foreach (MonoBehaviour behaviour in live.ToArray())
				if (!behaviour.destroyed)
					Call(behaviour, "OnApplicationQuit");
			PlayerPrefs.Flush();
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				obj.destroyed = true;
				go.Refresh();
				foreach (Transform child in go.transform)
					DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray())
					DestroyNow(c);
				go.transform.SetParent(null, false);
				objects.Remove(go);
			}
			else if (obj is Component)
			{
				var c = (Component)obj;
				c.Sleep();
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
					Call(c, "OnDestroy");
				c.destroyed = true;
				live.Remove(c as MonoBehaviour);
				if (!(c is Transform))
					c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}
		#endregion


		#region Messages

		/// <summary>The named instance method (any access, declared on the type or a base), preferring the given parameter count (0 or 1).</summary>
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			var key = (type, name, parameterCount);
			MethodInfo found;
			if (!methods.TryGetValue(key, out found))
			{
				for (Type t = type; t != null && found == null; t = t.BaseType)
				{
					MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
					found = candidates.FirstOrDefault(m => m.GetParameters().Length == parameterCount) ?? candidates.FirstOrDefault();
				}
				methods[key] = found;
			}
			return found;
		}

		/// <summary>
		/// Calls a message on a behaviour if it has one; a returned IEnumerator runs as a coroutine and an
		/// exception is logged, as Unity does. False when there is no such method.
		/// </summary>
		internal static bool Call(Component target, string name, object value = null, bool hasValue = false)
		{
			MethodInfo method = FindMethod(target.GetType(), name, hasValue ? 1 : 0);
			if (method == null)
				return false;
			try
			{
				object result = method.Invoke(target, method.GetParameters().Length == 1 ? new[] { value } : null);
				if (result is IEnumerator && target is MonoBehaviour)
					((MonoBehaviour)target).StartCoroutine((IEnumerator)result);
			}
			catch (Exception e)
			{
				Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
			}
			return true;
		}
		#endregion


		#region Assets

		internal static GameObject BuildAsset(Func<GameObject> build)
		{
			assetDepth++;
			try
			{
				GameObject asset = build();
				asset.builder = build;
				return asset;
			}
			finally
			{
				assetDepth--;
			}
		}

		/// <summary>
		/// Stands in for references a scene or prefab would restore: each null [SerializeField] or public
		/// field of the game's components gets a blank child named after it (a GameObject, its Transform, or
		/// the component it holds); object arrays and lists become empty. Four levels deep at most.
		/// </summary>
		internal static void Fill(Component component, int depth)
		{
			if (depth >= 4)
				return;
			for (Type t = component.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					Type type = field.FieldType;
					if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)) || !field.IsPublic && !field.IsDefined(typeof(SerializeField)) || field.GetValue(component) != null)
						continue;
					if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType()))
						field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
					else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
						field.SetValue(component, Activator.CreateInstance(type));
					else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
					{
						type = type.IsAbstract ? Concrete(type) : type;
						if (type == null)
							continue;
						var child = new GameObject(field.Name);
						child.transform.SetParent(component.transform, false);
						field.SetValue(component, type == typeof(GameObject) ? child : (object)child.Add(type, depth + 1));
					}
				}
		}

		/// <summary>For an abstract component type, the concrete type deriving from it with the shortest name.</summary>
		static Type Concrete(Type type)
		{
			return type.Assembly.GetTypes().Where(t => !t.IsAbstract && type.IsAssignableFrom(t)).OrderBy(t => t.Name.Length).FirstOrDefault();
		}
		#endregion
	}

	public static class Time
	{
		internal static double now;

		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
	}

	public enum KeyCode { Escape = 27, Space = 32 }

	public enum TouchPhase { Began, Moved, Stationary, Ended }

	public struct Touch
	{
		public int fingerId { get; }
		public Vector2 position { get; }
		public TouchPhase phase { get; }
	}

	/// <summary>A key pressed by the host counts as down during the next frame only.</summary>
	public static class Input
	{
		internal static HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();

		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

		internal static void NextFrame()
		{
			down = pressed;
			pressed = new HashSet<KeyCode>();
		}
	}
}
