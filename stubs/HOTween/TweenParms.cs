// Stand-in for HOTween's TweenParms, SequenceParms and TweenDelegate (Holoville.HOTween, .Core):
// the fluent settings of a tween or sequence and the callback delegates.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
		public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
	}
}

namespace Holoville.HOTween
{
	/// <summary>
	/// Settings shared by tweens and sequences. The TweenCallbackWParms overload lives here, below the
	/// TweenCallback overloads of the derived classes, so an anonymous method without a parameter list
	/// binds to the derived (parameterless) one.
	/// </summary>
	public abstract class ABSTweenComponentParms<T> where T : ABSTweenComponentParms<T>
	{
		string id;
		protected TweenDelegate.TweenCallback onStart, onComplete;
		TweenDelegate.TweenCallbackWParms onCompleteWParms;

		public T Id(string p_id)
		{
			id = p_id;
			return (T)this;
		}

		public T OnComplete(TweenDelegate.TweenCallbackWParms p_function)
		{
			onCompleteWParms = p_function;
			return (T)this;
		}

		internal void CopyTo(ABSTweenComponent c)
		{
			c.id = id;
			c.onStart = onStart;
			c.onComplete = onComplete;
			c.onCompleteWParms = onCompleteWParms;
		}
	}

	public class TweenParms : ABSTweenComponentParms<TweenParms>
	{
		internal readonly List<KeyValuePair<string, ABSTweenPlugin>> props = new List<KeyValuePair<string, ABSTweenPlugin>>();
		internal EaseType easeType = EaseType.EaseOutQuad; // HOTween's default ease
		internal float amplitude, period;
		internal float timeScale = 1f;

		/// <summary>Tweens the named field or property to p_endVal (a value, or a plugin used as given).</summary>
		public TweenParms Prop(string p_propName, object p_endVal)
		{
			return Prop(p_propName, p_endVal, false);
		}

		public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative)
		{
			var plugin = p_endVal as ABSTweenPlugin;
			return Prop(p_propName, plugin ?? new PlugValue(p_endVal, p_isRelative));
		}

		public TweenParms Prop(string p_propName, ABSTweenPlugin p_plugin)
		{
			props.Add(new KeyValuePair<string, ABSTweenPlugin>(p_propName, p_plugin));
			return this;
		}

		public TweenParms Ease(EaseType p_easeType)
		{
			return Ease(p_easeType, 0f, 0f);
		}

		/// <summary>p_overshoot is the elastic amplitude for EaseOutElastic.</summary>
		public TweenParms Ease(EaseType p_easeType, float p_overshoot)
		{
			return Ease(p_easeType, p_overshoot, 0f);
		}

		public TweenParms Ease(EaseType p_easeType, float p_amplitude, float p_period)
		{
			easeType = p_easeType;
			amplitude = p_amplitude;
			period = p_period;
			return this;
		}

		/// <summary>Speed of the tween's own clock: 2 plays it in half the duration.</summary>
		public TweenParms TimeScale(float p_timeScale)
		{
			timeScale = p_timeScale;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}
	}

	public class SequenceParms : ABSTweenComponentParms<SequenceParms>
	{
		public SequenceParms OnStart(TweenDelegate.TweenCallback p_function)
		{
			onStart = p_function;
			return this;
		}

		public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function)
		{
			onComplete = p_function;
			return this;
		}
	}
}
