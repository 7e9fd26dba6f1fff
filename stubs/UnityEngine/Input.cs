// Stand-in for UnityEngine's Input (keys, touches, accelerometer, gyroscope), Touch, TouchPhase, KeyCode and SystemInfo, fed by InputDevice: the console's device.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public TouchPhase phase { get; internal set; }
		public int tapCount { get; internal set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; internal set; } = Quaternion.identity;
	}

	public static class SystemInfo
	{
		public static bool supportsGyroscope
		{
			get { return true; }
		}

		public static bool supportsAccelerometer
		{
			get { return true; }
		}

		// The device's id: here the machine's name.
		public static string deviceUniqueIdentifier
		{
			get { return System.Environment.MachineName; }
		}
	}

	public static class Input
	{
		private static HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
		private static Touch[] current = new Touch[0];

		public static Vector3 acceleration { get; internal set; }

		public static Gyroscope gyro { get; private set; } = new Gyroscope();

		public static bool GetKey(KeyCode key)
		{
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return pressed.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return released.Contains(key);
		}

		public static int touchCount
		{
			get { return current.Length; }
		}

		public static Touch[] touches
		{
			get { return (Touch[])current.Clone(); }
		}

		public static Touch GetTouch(int index)
		{
			return current[index];
		}

		// Start of a frame: keys pressed on the device are down for this frame and up the next; one queued touch state a frame.
		internal static void NextFrame()
		{
			released = held;
			held = new HashSet<KeyCode>(InputDevice.PendingKeys);
			pressed = new HashSet<KeyCode>(held);
			InputDevice.PendingKeys.Clear();
			current = InputDevice.PendingTouches.Count > 0 ? new[] { InputDevice.PendingTouches.Dequeue() } : new Touch[0];
		}

		internal static void Reset()
		{
			held.Clear();
			pressed.Clear();
			released.Clear();
			current = new Touch[0];
			acceleration = Vector3.zero;
			gyro = new Gyroscope();
			InputDevice.PendingKeys.Clear();
			InputDevice.PendingTouches.Clear();
		}
	}

	public static class InputDevice
	{
		internal static readonly List<KeyCode> PendingKeys = new List<KeyCode>();
		internal static readonly Queue<Touch> PendingTouches = new Queue<Touch>();
		private const int SwipeMoves = 3;

		public static void PressKey(KeyCode key)
		{
			PendingKeys.Add(key);
		}

		// One touch over the next frames: Began at from, a few Moved steps, Ended at to.
		public static void Swipe(Vector2 from, Vector2 to)
		{
			Vector2 last = from;
			Queue(TouchPhase.Began, from, ref last);
			for (int i = 1; i <= SwipeMoves; i++)
			{
				Queue(TouchPhase.Moved, from + (to - from) * ((float)i / SwipeMoves), ref last);
			}
			Queue(TouchPhase.Ended, to, ref last);
		}

		public static void Tap(Vector2 position)
		{
			Vector2 last = position;
			Queue(TouchPhase.Began, position, ref last);
			Queue(TouchPhase.Ended, position, ref last);
		}

		// Tilting right (x > 0) turns the gyroscope attitude by -90·x degrees around z.
		public static void SetTilt(float x)
		{
			Input.acceleration = new Vector3(x, -Mathf.Sqrt(Mathf.Max(0f, 1f - x * x)), 0f);
			Input.gyro.attitude = Quaternion.Euler(0f, 0f, -90f * x);
		}

		private static void Queue(TouchPhase phase, Vector2 position, ref Vector2 last)
		{
			PendingTouches.Enqueue(new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = position - last, tapCount = 1 });
			last = position;
		}
	}
}
