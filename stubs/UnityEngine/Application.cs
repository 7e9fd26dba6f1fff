// Stand-in for UnityEngine's Application and RuntimePlatform: platform from UNITY_PLATFORM (default LinuxPlayer), persistentDataPath from UNITY_DATA_PATH.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public static class Application
	{
		public static bool isPlaying
		{
			get { return true; }
		}

		public static RuntimePlatform platform
		{
			get
			{
				RuntimePlatform platform;
				return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_PLATFORM"), true, out platform) ? platform : RuntimePlatform.LinuxPlayer;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				return string.IsNullOrEmpty(path) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "runner") : path;
			}
		}

		public static string version
		{
			get { return "1.0"; }
		}

		public static int targetFrameRate { get; set; } = -1;

		// Sends OnApplicationQuit to the behaviours, as Unity does when the player closes; the process itself goes on.
		public static void Quit()
		{
			EngineLoop.Broadcast("OnApplicationQuit", null);
		}
	}
}
