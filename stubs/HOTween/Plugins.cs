// Stand-in for HOTween's tween plugins (Holoville.HOTween.Plugins, .Plugins.Core): how a value moves
// from its start to its end. PlugValue covers plain end values (Vector3, Vector2, Color, float, int).
using System;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
	public abstract class ABSTweenPlugin
	{
		/// <summary>Ease used instead of the tween's own, when set.</summary>
		internal EaseType? easeType;

		/// <summary>Takes the member's value when the tween starts.</summary>
		internal abstract void Startup(object startValue);

		/// <summary>Value at eased fraction f (0 = start, 1 = end; elastic eases go beyond).</summary>
		internal abstract object Evaluate(float f);
	}

	/// <summary>Plain end value, absolute or relative to the start.</summary>
	internal class PlugValue : ABSTweenPlugin
	{
		readonly object endValue;
		readonly bool isRelative;
		object start, end;

		internal PlugValue(object endValue, bool isRelative)
		{
			this.endValue = endValue;
			this.isRelative = isRelative;
		}

		internal override void Startup(object startValue)
		{
			start = startValue;
			end = endValue;
			if (endValue is int && startValue is float)
				end = (float)(int)endValue;
			else if (endValue is float && startValue is int)
				end = (int)Math.Round((float)endValue);
			if (isRelative)
				end = Lerp(start, end, 1f, true);
		}

		internal override object Evaluate(float f)
		{
			return Lerp(start, end, f, false);
		}

		/// <summary>a + (b - a) * f, or a + b * f when add.</summary>
		static object Lerp(object a, object b, float f, bool add)
		{
			if (a is Vector3)
			{
				Vector3 va = (Vector3)a, vb = (Vector3)b;
				return va + (add ? vb : vb - va) * f;
			}
			if (a is Vector2)
			{
				Vector2 va = (Vector2)a, vb = (Vector2)b;
				float k = add ? 0f : 1f;
				return new Vector2(va.x + (vb.x - va.x * k) * f, va.y + (vb.y - va.y * k) * f);
			}
			if (a is Color)
			{
				Color ca = (Color)a, cb = (Color)b;
				float k = add ? 0f : 1f;
				return new Color(ca.r + (cb.r - ca.r * k) * f, ca.g + (cb.g - ca.g * k) * f,
					ca.b + (cb.b - ca.b * k) * f, ca.a + (cb.a - ca.a * k) * f);
			}
			if (a is float)
			{
				float fa = (float)a, fb = (float)b;
				return fa + (add ? fb : fb - fa) * f;
			}
			if (a is int)
			{
				int ia = (int)a, ib = (int)b;
				return (int)Math.Round(ia + (add ? ib : ib - ia) * f);
			}
			throw new NotSupportedException("HOTween: cannot tween a " + a.GetType().Name);
		}
	}
}

namespace Holoville.HOTween.Plugins
{
	using Holoville.HOTween.Plugins.Core;

	/// <summary>Rotates a Quaternion member to the given Euler angles, each axis the short way round.</summary>
	public class PlugQuaternion : ABSTweenPlugin
	{
		readonly Vector3 endEuler;
		Vector3 startEuler, change;

		public PlugQuaternion(Vector3 p_endVal)
		{
			endEuler = p_endVal;
		}

		internal override void Startup(object startValue)
		{
			startEuler = ((Quaternion)startValue).eulerAngles;
			change = new Vector3(DeltaAngle(startEuler.x, endEuler.x), DeltaAngle(startEuler.y, endEuler.y),
				DeltaAngle(startEuler.z, endEuler.z));
		}

		internal override object Evaluate(float f)
		{
			return Quaternion.Euler(startEuler + change * f);
		}

		static float DeltaAngle(float from, float to)
		{
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}
	}

	/// <summary>
	/// Moves a Vector3 member from its current value through the given points at an even speed
	/// (straight segments for both path types).
	/// </summary>
	public class PlugVector3Path : ABSTweenPlugin
	{
		readonly Vector3[] points;
		Vector3[] path;
		float[] lengths;

		public PlugVector3Path(Vector3[] p_path, PathType p_type = PathType.Curved)
		{
			points = p_path;
		}

		public PlugVector3Path(Vector3[] p_path, EaseType p_easeType, PathType p_type = PathType.Curved) : this(p_path, p_type)
		{
			easeType = p_easeType;
		}

		internal override void Startup(object startValue)
		{
			path = new Vector3[points.Length + 1];
			path[0] = (Vector3)startValue;
			points.CopyTo(path, 1);
			lengths = new float[path.Length];
			for (int i = 1; i < path.Length; i++)
				lengths[i] = lengths[i - 1] + Vector3.Distance(path[i - 1], path[i]);
		}

		internal override object Evaluate(float f)
		{
			float total = lengths[lengths.Length - 1];
			if (total <= 0f || f >= 1f)
				return path[path.Length - 1];
			float at = Math.Max(f, 0f) * total;
			int i = 1;
			while (i < path.Length - 1 && lengths[i] < at)
				i++;
			float segment = lengths[i] - lengths[i - 1];
			float t = segment > 0f ? (at - lengths[i - 1]) / segment : 1f;
			return path[i - 1] + (path[i] - path[i - 1]) * t;
		}
	}
}
