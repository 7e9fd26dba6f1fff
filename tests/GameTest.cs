using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the program does, on a save folder of its own, and drives it with the
/// console's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "runner-tests", Guid.NewGuid().ToString("N"));

	protected GameTest(bool debug_build = false, params string[] first_commands)
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
		Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", debug_build ? "1" : null);
		Environment.SetEnvironmentVariable("UNITY_PLATFORM", null);
		Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", "7");
		Start(first_commands);
	}

	// Loads the scene and runs the given commands before the first wait, as the console does with
	// the lines before its first `wait`.
	protected void Start(params string[] first_commands)
	{
		EngineLoop.Reset();
		SceneLoader.Load();
		foreach (string command in first_commands)
		{
			Run(command);
		}
		Run("wait 1");
	}

	protected string Run(string command)
	{
		return EngineConsole.Execute(command);
	}

	// Runs the game a step at a time until the condition holds; fails after max_seconds.
	protected void WaitFor(Func<bool> condition, float max_seconds, float step_seconds = 0.5f)
	{
		for (float waited = 0.0f; !condition(); waited += step_seconds)
		{
			Assert.True(waited < max_seconds, "timed out");
			Run("wait " + step_seconds.ToString(CultureInfo.InvariantCulture));
		}
	}

	// The screen's texts by object name, and its buttons as "button NAME".
	protected Dictionary<string, string> Screen()
	{
		Dictionary<string, string> screen = new Dictionary<string, string>();
		foreach (string line in Run("screen").Split('\n'))
		{
			if (line.StartsWith("text "))
			{
				int colon = line.IndexOf(": ");
				screen[line.Substring(5, colon - 5)] = line.Substring(colon + 2);
			}
			else if (line.StartsWith("button "))
			{
				screen[line.Substring(0, line.IndexOf(" (")).Trim()] = line.Contains("(interactable)") ? "interactable" : "not interactable";
			}
		}
		return screen;
	}

	protected int Number(string text_name)
	{
		return int.Parse(Screen()[text_name].TrimStart('x'));
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		if (Directory.Exists(DataPath))
		{
			Directory.Delete(DataPath, true);
		}
	}
}
