// Stand-in for UnityEngine's Component, Behaviour, MonoBehaviour (messages, with OnApplicationPause(false) after Awake; coroutines) and Transform/RectTransform (local position, rotation and scale under a parent).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		/// <summary>Its object became active in the hierarchy (or it was added to such an object).</summary>
		internal virtual void Wake() { }
		/// <summary>Its object stopped being active in the hierarchy.</summary>
		internal virtual void Sleep() { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value)
					return;
				isEnabled = value;
				MonoBehaviour behaviour = this as MonoBehaviour;
				if (behaviour != null && gameObject != null && gameObject.alive)
				{
					if (value)
						behaviour.Wake();
					else
						behaviour.Disable();
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enableSent, started;

		internal override void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				EngineHost.live.Add(this);
				EngineHost.Call(this, "Awake");
				EngineHost.Call(this, "OnApplicationPause", false, true);
			}
			if (enabled && !enableSent && gameObject.alive)
			{
				enableSent = true;
				EngineHost.Call(this, "OnEnable");
			}
		}

		internal void Disable()
		{
			if (!enableSent)
				return;
			enableSent = false;
			EngineHost.Call(this, "OnDisable");
		}

		internal override void Sleep()
		{
			Disable();
			StopAllCoroutines();
		}

		#region Coroutines

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }

		/// <summary>Runs the parameterless IEnumerator method of that name; StopCoroutine(name) stops it.</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			System.Reflection.MethodInfo method = EngineHost.FindMethod(GetType(), methodName, 0);
			if (method == null || method.GetParameters().Length > 0 || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Coroutine.Start(this, (IEnumerator)method.Invoke(this, null), methodName);
		}

		public void StopCoroutine(string methodName) { Coroutine.Stop(c => c.owner == this && c.methodName == methodName); }
		public void StopAllCoroutines() { Coroutine.Stop(c => c.owner == this); }
		#endregion
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
		/// <summary>
		/// Walks a copy of the child list, so children added or removed during the loop don't
		/// change what is visited; Unity's enumerator reads the live child list by index.
		/// </summary>
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 worldPosition = position, worldScale = lossyScale;
			Quaternion worldRotation = rotation;
			if (parentTransform != null)
				parentTransform.children.Remove(this);
			parentTransform = parent;
			if (parent != null)
				parent.children.Add(this);
			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				localScale = Divide(worldScale, parent == null ? Vector3.one : parent.lossyScale);
			}
			gameObject.Refresh();
		}

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 TransformPoint(Vector3 position) { return this.position + rotation * Vector3.Scale(lossyScale, position); }

		public Vector3 InverseTransformPoint(Vector3 position) { return Divide(Inverse(rotation) * (position - this.position), lossyScale); }

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);
		}

		/// <summary>Hands this transform's place, children and values to a replacement (a RectTransform).</summary>
		internal Transform ChangeTo(Transform replacement)
		{
			GameObject go = gameObject;
			go.components[go.components.IndexOf(this)] = replacement;
			replacement.gameObject = go;
			replacement.parentTransform = parentTransform;
			if (parentTransform != null)
				parentTransform.children[parentTransform.children.IndexOf(this)] = replacement;
			foreach (Transform child in children)
			{
				child.parentTransform = replacement;
				replacement.children.Add(child);
			}
			replacement.localPosition = localPosition;
			replacement.localRotation = localRotation;
			replacement.localScale = localScale;
			destroyed = true;
			return replacement;
		}
	}

	public class RectTransform : Transform
	{
		/// <summary>
		/// Starts at (1, 1) here; a new Unity RectTransform has both anchors at (0.5, 0.5).
		/// </summary>
		public Vector2 anchorMax { get; set; } = Vector2.one;
		public Vector2 offsetMax { get; set; }
	}
}
