// Stand-in for UnityEngine's Debug: log lines go to standard output (Console.Out); isDebugBuild comes from UNITY_DEBUG_BUILD=1.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static bool isDebugBuild
		{
			get { return Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD") == "1"; }
		}

		private static void Write(string prefix, object message)
		{
			Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}

		public static void Log(object message, Object context = null)
		{
			Write("", message);
		}

		public static void LogWarning(object message, Object context = null)
		{
			Write("Warning: ", message);
		}

		public static void LogError(object message, Object context = null)
		{
			Write("Error: ", message);
		}

		public static void LogException(Exception exception, Object context = null)
		{
			Write("Exception: ", exception);
		}

		public static void LogFormat(string format, params object[] args)
		{
			Write("", string.Format(format, args));
		}

		public static void LogWarningFormat(string format, params object[] args)
		{
			Write("Warning: ", string.Format(format, args));
		}

		public static void LogErrorFormat(string format, params object[] args)
		{
			Write("Error: ", string.Format(format, args));
		}

		/// <summary>
		/// Empty body, so nothing is shown; Unity draws the ray as a line in the Scene view for the
		/// given duration.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
		{
		}
	}
}
