// Stand-in for UnityEngine's Time: fixed frames of EngineLoop.FrameTime, deltaTime scaled by timeScale, unscaled time, and FixedUpdate steps of fixedDeltaTime.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static double now, unscaledNow, fixedNow;
		private static double frameNow;
		private static float frameDelta, scale = 1f;

		public static float time
		{
			get { return (float)now; }
		}

		public static float deltaTime { get; private set; }

		public static float unscaledTime
		{
			get { return (float)unscaledNow; }
		}

		public static float unscaledDeltaTime { get; private set; }

		public static float realtimeSinceStartup
		{
			get { return (float)unscaledNow; }
		}

		public static float fixedTime
		{
			get { return (float)fixedNow; }
		}

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float timeScale
		{
			get { return scale; }
			set { scale = Math.Max(0f, value); }
		}

		public static int frameCount { get; internal set; }

		internal static void Advance(float unscaled_delta)
		{
			unscaledDeltaTime = unscaled_delta;
			deltaTime = frameDelta = unscaled_delta * scale;
			unscaledNow += unscaled_delta;
			now = frameNow = now + frameDelta;
		}

		// The next FixedUpdate step that fits before the frame's time; during it time and deltaTime are the fixed ones, as in Unity.
		internal static bool NextFixedStep()
		{
			if (fixedNow + fixedDeltaTime > frameNow + 1e-7)
			{
				now = frameNow;
				deltaTime = frameDelta;
				return false;
			}
			fixedNow += fixedDeltaTime;
			now = fixedNow;
			deltaTime = fixedDeltaTime;
			return true;
		}

		internal static void Reset()
		{
			now = unscaledNow = fixedNow = frameNow = 0;
			deltaTime = unscaledDeltaTime = frameDelta = 0f;
			scale = 1f;
			fixedDeltaTime = 0.02f;
			frameCount = 0;
		}
	}
}
