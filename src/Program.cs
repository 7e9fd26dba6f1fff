using UnityEngine;

/// <summary>
/// The start: loads the scene and hands it to the engine's frame loop with the console.
/// </summary>
public static class Program
{
	public static void Main()
	{
		SceneLoader.Load();
		EngineConsole.Run(System.Console.In, System.Console.Out);
	}
}
