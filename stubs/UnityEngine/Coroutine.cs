// Stand-in for UnityEngine's coroutines (Coroutine, YieldInstruction, WaitForSeconds), run by EngineHost after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// A running IEnumerator. It resumes after Update: on the next frame for null, once scaled time has
	/// passed for WaitForSeconds, and when the inner one ends for a yielded Coroutine or IEnumerator.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly string methodName;
		bool done;
		int readyFrame;
		double readyTime;
		Coroutine inner;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.alive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(owner, routine, methodName);
			running.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		internal static void Stop(Predicate<Coroutine> match)
		{
			foreach (Coroutine c in running)
				if (match(c))
					c.done = true;
		}

		/// <summary>One pass over the waiting coroutines (once a frame, after Update).</summary>
		internal static void Resume()
		{
			foreach (Coroutine c in running.ToArray())
				if (!c.done && Time.frameCount >= c.readyFrame && Time.now >= c.readyTime - 1e-5 && (c.inner == null || c.inner.done))
					c.Step();
			running.RemoveAll(c => c.done);
		}

		void Step()
		{
			try
			{
				done = !routine.MoveNext();
			}
			catch (Exception e)
			{
				done = true;
				Debug.LogException(e);
			}
			if (done)
			{
				foreach (Coroutine waiting in running.ToArray())
					if (waiting.inner == this && !waiting.done)
						waiting.Step();
				return;
			}
			object current = routine.Current;
			readyFrame = Time.frameCount + 1;
			readyTime = current is WaitForSeconds ? Time.now + ((WaitForSeconds)current).seconds : 0;
			inner = current is IEnumerator ? Start(owner, (IEnumerator)current, null) : current as Coroutine;
		}
	}
}
