// Stand-in for UnityEngine's GameObject: components, activation (Awake/OnEnable/OnDisable), tags, SendMessage, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool alive, isAsset, dontDestroyOnLoad;
		internal Func<GameObject> builder;
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = (Transform)Attach(new Transform());
			isAsset = EngineHost.assetDepth > 0;
			if (!isAsset)
				EngineHost.objects.Add(this);
			Refresh();
		}

		public Transform transform { get; private set; }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
			Refresh();
		}

		/// <summary>Brings the object and its children alive or puts them to sleep when their activity in the hierarchy changed.</summary>
		internal void Refresh()
		{
			Transform parent = transform.parent;
			bool now = !isAsset && !destroyed && active && (parent == null || parent.gameObject.alive);
			if (now == alive)
				return;
			alive = now;
			if (now)
			{
				foreach (Component c in components.ToArray())
					if (alive)
						c.Wake();
			}
			else
				foreach (Component c in components.ToArray())
					c.Sleep();
			foreach (Transform child in transform)
				child.gameObject.Refresh();
		}

		#region Components

		internal Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		internal Component Add(Type type, int depth)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(require.m_Type0) == null && !require.m_Type0.IsAbstract)
					Add(require.m_Type0, depth);
			if (typeof(Transform).IsAssignableFrom(type))
				return type == typeof(RectTransform) && !(transform is RectTransform) ? transform = transform.ChangeTo(new RectTransform()) : transform;
			Component c = Attach((Component)Activator.CreateInstance(type, true));
			// Unity's AddComponent leaves reference fields null, but this stub fills each null
			// public or [SerializeField] reference with a new blank child object through
			// EngineHost.Fill.
			EngineHost.Fill(c, depth);
			if (alive)
				c.Wake();
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)Add(typeof(T), 0); }
		public Component AddComponent(Type componentType) { return Add(componentType, 0); }

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T)
					return (T)(object)c;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		/// <summary>Depth first from this object, skipping inactive objects.</summary>
		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			Collect(this, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found)
		{
			if (!go.activeInHierarchy)
				return;
			found.AddRange(go.components.OfType<T>());
			foreach (Transform child in go.transform)
				Collect(child.gameObject, found);
		}
		#endregion


		#region Messages

		public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, value != null, options); }

		/// <summary>Calls the method (any access) on each behaviour of this object that has it; with none, logs an error unless told not to.</summary>
		void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				received |= c is MonoBehaviour && EngineHost.Call(c, methodName, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion


		#region Find

		/// <summary>An active object by name, or by a path of names such as "Logo/iconCoin".</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			return EngineHost.objects.FirstOrDefault(go => go.activeInHierarchy && Matches(go.transform, path, path.Length - 1));
		}

		static bool Matches(Transform t, string[] path, int i)
		{
			return t != null && t.name == path[i] && (i == 0 || Matches(t.parent, path, i - 1));
		}

		/// <summary>
		/// An undefined tag gives null or a match in this stub, unlike Unity, which throws, because
		/// tags here are never checked against a defined list.
		/// </summary>
		public static GameObject FindWithTag(string tag)
		{
			return EngineHost.objects.FirstOrDefault(go => go.activeInHierarchy && go.tag == tag);
		}

		#endregion
	}
}
