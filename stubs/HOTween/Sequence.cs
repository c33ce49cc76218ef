// Stand-in for HOTween's Sequence (Holoville.HOTween): a timeline of tweens, intervals and callbacks
// that starts paused and is driven by its own clock once played.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
	public class Sequence : ABSTweenComponent
	{
		/// <summary>One timeline entry: a tween or sequence, or a callback, starting at time.</summary>
		class Item
		{
			public float time;
			public ABSTweenComponent member;
			public TweenDelegate.TweenCallback callback;
			public bool called;
		}

		readonly List<Item> items = new List<Item>();
		float duration;

		public Sequence() : this(null) { }

		public Sequence(SequenceParms p_parms)
		{
			if (p_parms != null)
				p_parms.CopyTo(this);
			HOTween.Add(this);
		}

		internal override float Duration { get { return duration; } }

		/// <summary>Places a tween (or sequence) at the absolute time p_time; returns the new duration.</summary>
		public float Insert(float p_time, IHOTweenComponent p_twMember)
		{
			var member = (ABSTweenComponent)p_twMember;
			member.inSequence = true;
			member.paused = false;
			HOTween.Remove(member);
			return Add(new Item { time = p_time, member = member }, p_time + member.Duration / member.timeScale);
		}

		public float Append(IHOTweenComponent p_twMember)
		{
			return Insert(duration, p_twMember);
		}

		public float AppendInterval(float p_duration)
		{
			duration += p_duration;
			return duration;
		}

		public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
		{
			Add(new Item { time = p_time, callback = p_callback }, p_time);
		}

		float Add(Item item, float end)
		{
			// Kept in order of start time, entries at the same time in the order added.
			int i = items.Count;
			while (i > 0 && items[i - 1].time > item.time)
				i--;
			items.Insert(i, item);
			if (end > duration)
				duration = end;
			return duration;
		}

		public override void Kill()
		{
			foreach (var item in items)
			{
				if (item.member != null)
					item.member.Kill();
			}
			base.Kill();
		}

		internal override bool Apply(float t)
		{
			foreach (var item in items.ToArray())
			{
				if (destroyed)
					return false;
				if (item.time > t)
					break;
				if (item.member != null)
					item.member.GoTo((t - item.time) * item.member.timeScale);
				else if (!item.called)
				{
					item.called = true;
					item.callback();
				}
			}
			return !destroyed;
		}

		internal override bool HasTarget(object target)
		{
			foreach (var item in items)
			{
				if (item.member != null && !item.member.destroyed && item.member.HasTarget(target))
					return true;
			}
			return false;
		}
	}
}
