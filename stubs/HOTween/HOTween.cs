// Stand-in for HOTween's HOTween class (Holoville.HOTween): creates tweens, drives every playing tween and
// sequence once a frame on the engine's player loop, and completes or inspects them by target or id.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseOutQuad, EaseOutSine, EaseInQuad, EaseInCubic, EaseOutElastic }

	public enum PathType { Linear, Curved }

	public interface IHOTweenComponent { }

	/// <summary>Data handed to a TweenCallbackWParms.</summary>
	public class TweenEvent
	{
	}

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();

		static HOTween()
		{
			UnityEngine.EngineHost.Frame += Update;
		}

		/// <summary>Creates a tween of the properties named in p_parms; it starts playing on the next frame.</summary>
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			var tweener = new Tweener(p_target, p_duration, p_parms);
			tweener.Play();
			return tweener;
		}

		/// <summary>Jumps every tween or sequence on the target (or containing a tween on it) to its end.</summary>
		public static int Complete(object p_target)
		{
			return CompleteWhere(c => c.HasTarget(p_target));
		}

		/// <summary>Jumps every tween or sequence with this id to its end.</summary>
		public static int Complete(string p_id)
		{
			return CompleteWhere(c => c.id == p_id);
		}

		public static bool IsTweening(object p_target)
		{
			foreach (var c in tweens)
			{
				if (!c.destroyed && !c.paused && !c.completed && c.HasTarget(p_target))
					return true;
			}
			return false;
		}

		static int CompleteWhere(Predicate<ABSTweenComponent> match)
		{
			int count = 0;
			foreach (var c in tweens.ToArray())
			{
				if (!c.destroyed && !c.completed && match(c))
				{
					c.Complete();
					count++;
				}
			}
			return count;
		}

		internal static void Add(ABSTweenComponent c)
		{
			if (!tweens.Contains(c))
				tweens.Add(c);
		}

		internal static void Remove(ABSTweenComponent c)
		{
			tweens.Remove(c);
		}

		static void Update()
		{
			float dt = UnityEngine.Time.deltaTime;
			foreach (var c in tweens.ToArray())
			{
				if (!c.destroyed && !c.paused)
					c.GoTo(c.elapsed + dt * c.timeScale);
			}
		}
	}

	/// <summary>Base of tweens and sequences: own clock, start/complete callbacks, play and kill.</summary>
	public abstract class ABSTweenComponent : IHOTweenComponent
	{
		internal string id;
		internal float timeScale = 1f;
		internal float elapsed;
		internal bool paused = true, started, completed, inSequence;
		internal TweenDelegate.TweenCallback onStart, onComplete;
		internal TweenDelegate.TweenCallbackWParms onCompleteWParms;

		public bool destroyed { get; private set; }

		internal abstract float Duration { get; }

		public void Play()
		{
			if (destroyed)
				return;
			paused = false;
			if (!inSequence)
				HOTween.Add(this);
		}

		/// <summary>Stops it for good without calling OnComplete.</summary>
		public virtual void Kill()
		{
			destroyed = true;
			HOTween.Remove(this);
		}

		internal void Complete()
		{
			GoTo(Duration);
		}

		/// <summary>Moves the own clock to time t (capped at the end) and applies it.</summary>
		internal void GoTo(float t)
		{
			if (destroyed || completed)
				return;
			if (!started)
			{
				started = true;
				Startup();
				if (onStart != null)
					onStart();
			}
			elapsed = Math.Min(t, Duration);
			if (!Apply(elapsed) || destroyed)
				return;
			if (elapsed < Duration)
				return;
			completed = true;
			if (onComplete != null)
				onComplete();
			if (onCompleteWParms != null)
				onCompleteWParms(new TweenEvent());
			if (!inSequence)
				Kill();
		}

		internal virtual void Startup() { }

		/// <summary>Applies time t; false when the tween had to stop (its target is gone).</summary>
		internal abstract bool Apply(float t);

		internal abstract bool HasTarget(object target);
	}

	/// <summary>Moves named fields or properties of one target from their current values to the end values.</summary>
	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly float duration;
		readonly List<KeyValuePair<string, ABSTweenPlugin>> props;
		readonly EaseType easeType;
		readonly float amplitude, period;
		readonly List<KeyValuePair<ABSTweenPlugin, Action<object>>> running = new List<KeyValuePair<ABSTweenPlugin, Action<object>>>();

		internal Tweener(object p_target, float p_duration, TweenParms p_parms)
		{
			target = p_target;
			duration = p_duration;
			props = p_parms.props;
			easeType = p_parms.easeType;
			amplitude = p_parms.amplitude;
			period = p_parms.period;
			timeScale = p_parms.timeScale;
			p_parms.CopyTo(this);
		}

		internal override float Duration { get { return duration; } }

		internal override bool HasTarget(object p_target)
		{
			return ReferenceEquals(target, p_target);
		}

		internal override void Startup()
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance
				| System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			Type type = target.GetType();
			foreach (var prop in props)
			{
				var property = type.GetProperty(prop.Key, flags);
				var field = property == null ? type.GetField(prop.Key, flags) : null;
				if (property == null && field == null)
				{
					UnityEngine.Debug.LogWarning("HOTween: " + type.Name + " has no property or field \"" + prop.Key + "\"");
					continue;
				}
				prop.Value.Startup(property != null ? property.GetValue(target, null) : field.GetValue(target));
				Action<object> set;
				if (property != null)
					set = v => property.SetValue(target, v, null);
				else
					set = v => field.SetValue(target, v);
				running.Add(new KeyValuePair<ABSTweenPlugin, Action<object>>(prop.Value, set));
			}
		}

		internal override bool Apply(float t)
		{
			var unityTarget = target as UnityEngine.Object;
			if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
			{
				Kill();
				return false;
			}
			float fraction = duration > 0f ? t / duration : 1f;
			foreach (var prop in running)
				prop.Value(prop.Key.Evaluate(Ease.Evaluate(prop.Key.easeType ?? easeType, fraction, amplitude, period)));
			return true;
		}
	}
}
