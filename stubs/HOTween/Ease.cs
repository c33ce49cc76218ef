// Stand-in for HOTween's easing equations (Holoville.HOTween.Core.Easing): maps elapsed/duration to
// the eased fraction of the change.
using System;

namespace Holoville.HOTween.Core.Easing
{
	internal static class Ease
	{
		internal static float Evaluate(EaseType type, float t, float amplitude, float period)
		{
			if (t <= 0f) return 0f;
			if (t >= 1f) return 1f;
			switch (type)
			{
			case EaseType.EaseOutQuad: return -t * (t - 2f);
			case EaseType.EaseOutSine: return (float)Math.Sin(t * Math.PI / 2);
			case EaseType.EaseInQuad: return t * t;
			case EaseType.EaseInCubic: return t * t * t;
			case EaseType.EaseOutElastic:
				// Penner's elastic out; an amplitude above 1 overshoots further.
				float p = period > 0f ? period : 0.3f;
				float a = amplitude, s;
				if (a < 1f)
				{
					a = 1f;
					s = p / 4f;
				}
				else
					s = p / (2f * (float)Math.PI) * (float)Math.Asin(1f / a);
				return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s) * (2 * Math.PI) / p) + 1f;
			default: return t;
			}
		}
	}
}
