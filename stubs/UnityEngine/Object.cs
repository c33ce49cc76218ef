// Stand-in for UnityEngine's Object: names, destroyed-equals-null comparison, Instantiate, Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object exists) { return exists != null; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.destroyed, yNull = (object)y == null || y.destroyed;
			return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		/// <summary>A registered prefab asset is built again by its builder; any other object is copied with its children.</summary>
		public static Object Instantiate(Object original)
		{
			// Unity clones any Object and names the copy with "(Clone)" appended, but here the
			// argument must be a GameObject and the copy keeps the original's name.
			var source = (GameObject)original;
			return source.builder != null ? source.builder() : Clone(source);
		}

		/// <summary>Destroyed at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (obj != null)
				EngineHost.destroyQueue.Add(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			// Unity ignores a non-root object with a warning, but this stub marks that object's
			// root instead.
			Transform t = target is GameObject ? ((GameObject)target).transform : ((Component)target).transform;
			while (t.parent != null)
				t = t.parent;
			t.gameObject.dontDestroyOnLoad = true;
		}

		#region Copy

		static GameObject Clone(GameObject source)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, null, map);
			// Unity copies only serialized fields, but here every field the component's own types
			// declare is copied, private non-serialized ones too.
			foreach (KeyValuePair<object, object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
			copy.SetActive(source.activeSelf);
			return copy;
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(source.name) { tag = source.tag };
			go.SetActive(parent != null && source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.SetParent(parent, false);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform))
				{
					Component copy = go.Attach((Component)Activator.CreateInstance(c.GetType(), true));
					if (c is Behaviour)
						((Behaviour)copy).enabled = ((Behaviour)c).enabled;
					map[c] = copy;
				}
			foreach (Transform child in source.transform)
				CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			object mapped;
			if (value is Object && map.TryGetValue(value, out mapped))
				return mapped;
			Type type = value == null ? null : value.GetType();
			if (value is Array && typeof(Object).IsAssignableFrom(type.GetElementType()))
			{
				Array array = (Array)((Array)value).Clone();
				for (int i = 0; i < array.Length; i++)
					array.SetValue(Remap(array.GetValue(i), map), i);
				return array;
			}
			if (value is IList && type.IsGenericType && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
					list.Add(Remap(item, map));
				return list;
			}
			return value;
		}
		#endregion
	}
}
