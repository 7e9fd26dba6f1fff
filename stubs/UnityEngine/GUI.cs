// Stand-in for UnityEngine's immediate-mode GUI (GUI, GUIStyle, GUIStyleState, TextAnchor) and Gizmos: labels are recorded per frame, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public static class GUI
	{
		// The labels of the frame being drawn; they move to FrameLabels when the next frame starts.
		private static List<string> drawing = new List<string>();

		public static List<string> FrameLabels { get; private set; } = new List<string>();
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;

		static GUI()
		{
			EngineLoop.OnFrameStart += () =>
			{
				FrameLabels = drawing;
				drawing = new List<string>();
			};
			EngineLoop.OnReset += () =>
			{
				FrameLabels = new List<string>();
				drawing = new List<string>();
				color = Color.white;
				contentColor = Color.white;
			};
		}

		public static void Label(Rect position, string text)
		{
			drawing.Add(text);
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			drawing.Add(text);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}
