// Stand-in for UnityEngine's coroutines: Coroutine, YieldInstruction, WaitForSeconds (scaled time), WaitForEndOfFrame, CustomYieldInstruction and nested IEnumerators.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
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

	// Pumped as a nested IEnumerator: the coroutine waits a frame at a time while keepWaiting is true.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Routine }

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Wait wait;
		internal int resumeFrame;
		internal double resumeTime;
		internal Coroutine waitFor;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
			stack.Push(routine);
		}
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> Running = new List<Coroutine>();
		private static bool inEndOfFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine couldn't be started because the routine is null.");
				return null;
			}
			if (!owner.go.activeFlag)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine);
			Running.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		private static void Step(Coroutine coroutine)
		{
			while (!coroutine.done)
			{
				if (coroutine.stack.Count == 0)
				{
					coroutine.done = true;
					return;
				}
				IEnumerator top = coroutine.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
					coroutine.done = true;
					return;
				}
				if (coroutine.done)
				{
					return;
				}
				if (!more)
				{
					coroutine.stack.Pop();
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					coroutine.stack.Push(nested);
					continue;
				}
				coroutine.waitFor = yielded as Coroutine;
				coroutine.resumeFrame = Time.frameCount + 1;
				if (yielded is WaitForSeconds)
				{
					coroutine.wait = Coroutine.Wait.Seconds;
					coroutine.resumeTime = Time.now + ((WaitForSeconds)yielded).seconds;
				}
				else if (yielded is WaitForEndOfFrame)
				{
					coroutine.wait = Coroutine.Wait.EndOfFrame;
					coroutine.resumeFrame = EngineLoop.InFrame && !inEndOfFrame ? Time.frameCount : Time.frameCount + 1;
				}
				else
				{
					coroutine.wait = coroutine.waitFor != null ? Coroutine.Wait.Routine : Coroutine.Wait.NextFrame;
				}
				return;
			}
		}

		// One pass in the frame: after Update, or at the end of the frame for WaitForEndOfFrame.
		internal static void RunPhase(bool end_of_frame)
		{
			inEndOfFrame = end_of_frame;
			int frame = Time.frameCount, count = Running.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine coroutine = Running[i];
				if (coroutine.done || frame < coroutine.resumeFrame || (coroutine.wait == Coroutine.Wait.EndOfFrame) != end_of_frame)
				{
					continue;
				}
				if ((coroutine.wait == Coroutine.Wait.Seconds && Time.now + 1e-9 < coroutine.resumeTime) || (coroutine.wait == Coroutine.Wait.Routine && !coroutine.waitFor.done))
				{
					continue;
				}
				Step(coroutine);
			}
			inEndOfFrame = false;
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine which)
		{
			foreach (Coroutine coroutine in Running)
			{
				if (coroutine.owner == owner && (coroutine == which || (routine != null && coroutine.routine == routine)))
				{
					coroutine.done = true;
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine coroutine in Running)
			{
				if (ReferenceEquals(coroutine.owner, owner))
				{
					coroutine.done = true;
				}
			}
		}
	}
}
