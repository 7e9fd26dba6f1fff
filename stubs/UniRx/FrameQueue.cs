// Stand-in for UniRx's main-thread dispatcher: actions posted now run on the next engine frame,
// at EngineLoop.OnUpdate; EngineLoop.OnReset drops the ones still waiting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	static class FrameQueue
	{
		static List<Action> waiting = new List<Action>();

		static FrameQueue()
		{
			EngineLoop.OnUpdate += RunWaiting;
			EngineLoop.OnReset += () => waiting.Clear();
		}

		public static IDisposable Post(Action action)
		{
			var cancel = new System.Reactive.Disposables.BooleanDisposable();
			waiting.Add(() =>
			{
				if (!cancel.IsDisposed)
					action();
			});
			return cancel;
		}

		static void RunWaiting()
		{
			if (waiting.Count == 0)
				return;
			List<Action> due = waiting;
			waiting = new List<Action>();
			foreach (Action action in due)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
				}
			}
		}
	}

	public interface IScheduler
	{
		IDisposable Schedule(Action action);
	}

	public static class Scheduler
	{
		class MainThreadScheduler : IScheduler
		{
			public IDisposable Schedule(Action action)
			{
				return FrameQueue.Post(action);
			}
		}

		public static readonly IScheduler MainThread = new MainThreadScheduler();
	}
}
