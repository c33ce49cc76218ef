// Stand-in for UnityEngine's screen, cameras (orthographic screen/world mapping), renderers, meshes, colliders,
// particle systems, animators, audio and Handheld: state only, nothing is drawn or heard.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 640; } }
		public static int height { get { return 1136; } }
		public static float dpi { get { return 326f; } }
	}

	public class Camera : Behaviour
	{
		/// <summary>The enabled camera tagged MainCamera, else the first enabled one.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (GameObject go in EngineHost.objects)
				{
					Camera camera = go.alive ? go.GetComponent<Camera>() : null;
					if (camera != null && camera.enabled && go.tag == "MainCamera")
						return camera;
					first = first ?? (camera != null && camera.enabled ? camera : null);
				}
				return first;
			}
		}

		/// <summary>Half the view's height in world units; the view fills the screen and is centred on the camera.</summary>
		public float orthographicSize { get; set; } = 5f;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		float HalfWidth { get { return orthographicSize * pixelWidth / pixelHeight; } }

		/// <summary>Pixels from the screen's bottom-left to world units; z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			return new Vector3(
				eye.x + (position.x / pixelWidth * 2f - 1f) * HalfWidth,
				eye.y + (position.y / pixelHeight * 2f - 1f) * orthographicSize,
				eye.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 eye = transform.position;
			return new Vector3(
				((position.x - eye.x) / HalfWidth + 1f) * 0.5f * pixelWidth,
				((position.y - eye.y) / orthographicSize + 1f) * 0.5f * pixelHeight,
				position.z - eye.z);
		}
	}

	public sealed class Mesh : Object { }

	public sealed class Material : Object { }

	public class Renderer : Component
	{
		/// <summary>The placeholder mesh's size in its own space (Unity would take it from the mesh).</summary>
		public Vector3 meshSize = Vector3.one;

		public Material material { get; set; }

		public Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.Scale(transform.lossyScale, meshSize);
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
	}

	public sealed class TextMesh : Component
	{
		public Color color { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider { }

	/// <summary>Emits from Play until Stop; while emitting it counts one particle.</summary>
	public sealed class ParticleSystem : Component
	{
		bool playing;

		public float duration { get { return 5f; } }
		public float startLifetime { get { return 5f; } }
		public int particleCount { get { return playing ? 1 : 0; } }

		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		public void Clear() { }
	}

	public sealed class Animator : Behaviour
	{
		public void Play(string stateName) { }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	/// <summary>Plays its clip for the clip's length (looping if asked); with no clip nothing plays.</summary>
	public sealed class AudioSource : Behaviour
	{
		float startTime;
		bool playing;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startTime < clip.length); } }

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop() { playing = false; }
	}

	public enum AndroidActivityIndicatorStyle { Large = 0 }

	public static class Handheld
	{
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { Debug.Log("Handheld: activity indicator style " + style); }
		public static void StartActivityIndicator() { Debug.Log("Handheld: activity indicator on"); }
		public static void StopActivityIndicator() { Debug.Log("Handheld: activity indicator off"); }
	}
}
