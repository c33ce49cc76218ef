// Stand-in for Unity's Rect (x, y from the bottom-left corner, width, height) and Bounds (an axis-aligned box by centre and size).
namespace UnityEngine
{
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public Vector2 center { get { return new Vector2(x + width * 0.5f, y + height * 0.5f); } }

		/// <summary>Setting it moves the lower corner and keeps the upper corner where it is.</summary>
		public Vector2 min
		{
			get { return new Vector2(x, y); }
			set { width += x - value.x; height += y - value.y; x = value.x; y = value.y; }
		}

		/// <summary>Setting it moves the upper corner and keeps the lower corner where it is.</summary>
		public Vector2 max
		{
			get { return new Vector2(x + width, y + height); }
			set { width = value.x - x; height = value.y - y; }
		}
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 extents { get { return size * 0.5f; } }
	}
}
