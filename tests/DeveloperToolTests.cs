using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class DeveloperToolTests : GameTest
{
	public DeveloperToolTests() : base(debug_build: true)
	{
	}

	// Starts again as the console does when `set` lines come before the first `wait`.
	private void StartWith(params string[] settings)
	{
		EngineLoop.Reset();
		SceneLoader.Load();
		foreach (string setting in settings)
		{
			Run("set " + setting);
		}
		Run("wait 1");
	}

	[Fact]
	public void CheatKeysButtonsAndFlagsActAsTheirCodeSays()
	{
		Run("set CheatManager.enabled true");
		Run("key C");
		Run("wait 0.1");
		Assert.Equal(10500, Number("softCurrencyText"));
		Assert.Equal(1005, Number("hardCurrencyText"));
		Assert.Equal(25.0f, Object.FindObjectsOfType<Item>().Single(item => item.name == "OilItem(Clone)").transform.position.z);
		Run("call CheatManager.SlowMotionx05");
		Assert.Equal(0.5f, Time.timeScale);
		Run("call PlayerProgressionManager.CompleteTutorials");

		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			StartWith("NoCheatData.QuickStart true", "NoCheatData.InvinciblePlayer true", "NoCheatData.DisableDecoration true");
			// Past the invulnerable time and the first obstacles, without a tap on Play.
			Run("wait 12");
			Assert.Contains("button pauseButton", Screen().Keys);
		}
		finally
		{
			Console.SetOut(console);
		}
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.Equal(GameState.Running, GameManager.Instance.State.Value);
		Assert.True(MainPlayer.Instance.IsAlive.Value && MainPlayer.Instance.IsInvulnerable);
		Assert.True(MainPlayer.Instance.transform.position.z > 100.0f);
		Assert.All(Object.FindObjectsOfType<Tile>().Where(tile => !(tile is StartTile)), tile => Assert.Null(tile.Decoration));
	}

	[Fact]
	public void TheVersionLabelShowsForItsSecondsAndDebugPinsComeAndGo()
	{
		StartWith("VersionNumber.ShowVersionForSeconds 2");
		Assert.Contains("label: v1.0.0.0", Run("screen"));
		Run("wait 2");
		Assert.DoesNotContain("label:", Run("screen"));

		GameObject pin = DebugPinSpawner.SpawnDebugPin(new Vector3(2.0f, 0.0f, 30.0f), Quaternion.identity, Color.red, "_A");
		Assert.Equal("DEBUG_Pin(Clone)_A", pin.name);
		Assert.Equal(30.0f, pin.transform.position.z);
		Assert.Equal(Color.red, pin.GetComponentInChildren<MeshRenderer>().material.color);
		DebugPinSpawner.RemoveAllPins();
		Run("wait 0.1");
		Assert.True(pin == null);
	}
}
