// Stand-in for UnityEngine.Coroutine and the yield instructions: a routine that a script runs over
// frames, resumed by the frame loop when what it yields (null, WaitForSeconds, WWW ...) is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Start runs a routine up to its first yield; RunPass later resumes those whose yielded wait
	/// is over, and a yielded IEnumerator runs as a nested routine that is waited on.
	/// </summary>
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	// What a coroutine can wait on until it is done (WWW, AsyncOperation).
	internal interface IPending
	{
		bool Done { get; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal readonly MonoBehaviour owner;

		internal readonly IEnumerator routine;

		internal readonly string methodName;

		internal bool done;

		object waitingFor;

		float resumeTime;

		int yieldFrame;

		Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.routine = routine;
			this.methodName = methodName;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine coroutine = new Coroutine(owner, routine, methodName);
			running.Add(coroutine);
			coroutine.Resume();
			return coroutine;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine coroutine in running.ToArray())
			{
				if (coroutine.owner == (object)owner && match(coroutine))
				{
					coroutine.Finish();
				}
			}
		}

		internal static void Clear()
		{
			running.Clear();
		}

		void Finish()
		{
			done = true;
			running.Remove(this);
		}

		void Resume()
		{
			bool more;
			try
			{
				more = routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (done)
			{
				return;
			}
			if (!more)
			{
				Finish();
				return;
			}
			waitingFor = routine.Current;
			yieldFrame = Time.frameCount;
			WaitForSeconds wait = waitingFor as WaitForSeconds;
			if (wait != null)
			{
				resumeTime = Time.time + wait.seconds;
			}
			IEnumerator nested = waitingFor as IEnumerator;
			if (nested != null)
			{
				waitingFor = Start(owner, nested, null);
			}
		}

		bool Ready(bool endOfFrame)
		{
			if (waitingFor is WaitForEndOfFrame)
			{
				return endOfFrame;
			}
			if (endOfFrame || Time.frameCount <= yieldFrame)
			{
				return false;
			}
			if (waitingFor is WaitForSeconds)
			{
				return Time.time >= resumeTime;
			}
			if (waitingFor is Coroutine)
			{
				return ((Coroutine)waitingFor).done;
			}
			if (waitingFor is IPending)
			{
				return ((IPending)waitingFor).Done;
			}
			return true;
		}

		// Resumes every routine whose wait is over: once after Update, once at the end of the frame.
		internal static void RunPass(bool endOfFrame)
		{
			foreach (Coroutine coroutine in running.ToArray())
			{
				// A routine whose object is inactive is only skipped here and goes on once the
				// object is active again, unlike Unity, which stops it.
				if (!coroutine.done && coroutine.owner && coroutine.owner.gameObject.activeInHierarchy && coroutine.Ready(endOfFrame))
				{
					coroutine.Resume();
				}
			}
		}
	}
}
