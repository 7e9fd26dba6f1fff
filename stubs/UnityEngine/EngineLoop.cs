// Stand-in for Unity's player loop: one call runs one frame (input, time, FixedUpdate with physics, Start, Update, coroutines, LateUpdate, OnGUI, end of frame, destroys).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float FrameTime = 1f / 30f;
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> StartQueue = new List<MonoBehaviour>();
		internal static bool InFrame;

		public static event Action OnFrameStart;
		public static event Action OnUpdate;
		public static event Action OnEndOfFrame;
		public static event Action OnReset;

		public static int FrameCount
		{
			get { return Time.frameCount; }
		}

		public static void RunFrame()
		{
			InFrame = true;
			try
			{
				Time.frameCount++;
				Raise(OnFrameStart);
				Input.NextFrame();
				Time.Advance(FrameTime);
				while (Time.NextFixedStep())
				{
					Each(0);
					try
					{
						Physics.Simulate();
					}
					catch (Exception exception)
					{
						Debug.LogException(exception);
					}
				}
				RunStarts();
				Each(1);
				Coroutines.RunPhase(false);
				Raise(OnUpdate);
				Each(2);
				Each(3);
				Coroutines.RunPhase(true);
				Raise(OnEndOfFrame);
				Object.ProcessDestroys();
				Behaviours.RemoveAll(behaviour => behaviour.isDestroyed);
				Coroutines.Running.RemoveAll(coroutine => coroutine.done);
			}
			finally
			{
				InFrame = false;
			}
		}

		public static void RunFor(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-3);
			for (int i = 0; i < frames; i++)
			{
				RunFrame();
			}
		}

		// Drops the whole engine state without messages: every GameObject, component and ScriptableObject is destroyed.
		public static void Reset()
		{
			foreach (Object obj in Object.Live.ToArray())
			{
				if (obj is GameObject || obj is Component || obj is ScriptableObject)
				{
					obj.MarkDestroyed();
				}
			}
			Behaviours.Clear();
			StartQueue.Clear();
			Coroutines.Running.Clear();
			Object.PendingDestroys.Clear();
			Resources.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Unload();
			Random.Reseed();
			Raise(OnReset);
		}

		// Start runs once, before the first Update, for each behaviour enabled on an active object.
		private static void RunStarts()
		{
			while (StartQueue.Count > 0)
			{
				MonoBehaviour[] batch = StartQueue.ToArray();
				StartQueue.Clear();
				foreach (MonoBehaviour behaviour in batch)
				{
					behaviour.startQueued = false;
					if (!behaviour.isDestroyed && !behaviour.started && behaviour.enabledField && behaviour.go.activeFlag)
					{
						behaviour.started = true;
						Messages.Send(behaviour, "Start");
					}
				}
			}
		}

		// One of Messages.FrameMessages on every started, enabled behaviour of an active object.
		private static void Each(int message)
		{
			int count = Behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour behaviour = Behaviours[i];
				if (behaviour.started && behaviour.enabledField && !behaviour.isDestroyed && behaviour.go.activeFlag)
				{
					MethodInfo method = (behaviour.frameMethods ?? (behaviour.frameMethods = Messages.FrameMethods(behaviour.GetType())))[message];
					if (method != null)
					{
						Messages.Invoke(behaviour, method, null);
					}
				}
			}
		}

		// Every live behaviour that woke gets the message (OnApplicationQuit, OnApplicationPause).
		internal static void Broadcast(string message, object argument)
		{
			foreach (MonoBehaviour behaviour in Behaviours.ToArray())
			{
				if (behaviour.awoken && !behaviour.isDestroyed && behaviour.go.activeFlag)
				{
					Messages.Send(behaviour, message, argument);
				}
			}
		}

		private static void Raise(Action handlers)
		{
			if (handlers == null)
			{
				return;
			}
			foreach (Action handler in handlers.GetInvocationList())
			{
				try
				{
					handler();
				}
				catch (Exception exception)
				{
					Debug.LogException(exception);
				}
			}
		}
	}
}
