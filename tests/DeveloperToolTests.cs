/*
 * Drives the development build's tools through the console: the cheat key, flags and manager
 * calls, the timed version label, debug pins, and the editor-side tile optimizer. Each test begins
 * on the scene that GameTest's constructor loaded and played for one second, with debug_build set.
 * The optimizer tests run inside InTheProjectFolder, which points the current directory at the
 * test's DataPath, so the asset paths they check land under that temporary folder, which Dispose
 * deletes.
 */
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

	[Fact]
	public void CheatKeysButtonsAndFlagsActAsTheirCodeSays()
	{
		Run("set CheatManager.enabled true");
		Run("key C");
		// The short wait gives the game time to act on the key before the HUD texts are read.
		Run("wait 0.1");
		// Number looks the text up in Screen and strips leading x characters before parsing, so a
		// text shown as x10500 still gives 10500.
		Assert.Equal(10500, Number("softCurrencyText"));
		Assert.Equal(1005, Number("hardCurrencyText"));
		// Single fails on zero or several OilItem clones, so exactly one oil can must exist, 25
		// units along z.
		Assert.Equal(25.0f, Object.FindObjectsOfType<Item>().Single(item => item.name == "OilItem(Clone)").transform.position.z);
		Run("call CheatManager.SlowMotionx05");
		// The time scale is read with no wait, so the call itself must have set it.
		Assert.Equal(0.5f, Time.timeScale);
		Run("call PlayerProgressionManager.CompleteTutorials");

		// Console output is captured around the restarted run, and the finally block always puts
		// the original writer back, even when an assertion inside fails; otherwise later tests
		// would keep writing into this StringWriter.
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			// Start resets the engine loop, reloads the scene and runs the three settings before
			// its one-second wait, so the flags are in place from the run's first moment.
			Start("set NoCheatData.QuickStart true", "set NoCheatData.InvinciblePlayer true", "set NoCheatData.DisableDecoration true");
			// Past the invulnerable time and the first obstacles, without a tap on Play.
			Run("wait 12");
			// Screen turns a line such as "button pauseButton (interactable)" into the key "button
			// pauseButton", so this passes whether or not the button is interactable.
			Assert.Contains("button pauseButton", Screen().Keys);
		}
		finally
		{
			Console.SetOut(console);
		}
		// The log is checked only after the writer is restored.
		Assert.DoesNotContain("Exception", log.ToString());
		Assert.Equal(GameState.Running, GameManager.Instance.State.Value);
		Assert.True(MainPlayer.Instance.IsAlive.Value && MainPlayer.Instance.IsInvulnerable);
		Assert.True(MainPlayer.Instance.transform.position.z > 100.0f);
		// The start tile is left out, so only the other tiles must have a null Decoration.
		Assert.All(Object.FindObjectsOfType<Tile>().Where(tile => !(tile is StartTile)), tile => Assert.Null(tile.Decoration));
	}

	[Fact]
	public void TheVersionLabelShowsForItsSecondsAndDebugPinsComeAndGo()
	{
		// This second load sets the label to 2 seconds before Start's one-second wait, so the
		// label is still up after that wait and must be gone two seconds later.
		Start("set VersionNumber.ShowVersionForSeconds 2");
		Assert.Contains("label: v1.0.0.0", Run("screen"));
		Run("wait 2");
		Assert.DoesNotContain("label:", Run("screen"));

		GameObject pin = DebugPinSpawner.SpawnDebugPin(new Vector3(2.0f, 0.0f, 30.0f), Quaternion.identity, Color.red, "_A");
		Assert.Equal("DEBUG_Pin(Clone)_A", pin.name);
		Assert.Equal(30.0f, pin.transform.position.z);
		Assert.Equal(Color.red, pin.GetComponentInChildren<MeshRenderer>().material.color);
		DebugPinSpawner.RemoveAllPins();
		Run("wait 0.1");
		// Unity destroys objects only at the end of the frame, hence the wait before the check;
		// pin == null uses Unity's overloaded comparison, which a reference test such as
		// Assert.Null would not.
		Assert.True(pin == null);
	}

	[Fact]
	public void OptimizeTileSavesTheMergedCopyAndClearFolderRemovesItsMeshes()
	{
		InTheProjectFolder(() =>
		{
			string folder = "Assets/__ChickenTown/Resources/Tiles/Town/Decoration/Small/TownDecorationSource_Optimized";
			Assert.Equal("called LODCreator.OptimizeTile", Run("call LODCreator.OptimizeTile"));

			Transform copy = Object.FindObjectsOfType<TileDecoration>().Single(tile => tile.name == "TownDecorationSource_Optimized").transform;
			Assert.Null(copy.Find("Buildings/Right"));
			Assert.Null(copy.Find("Props/Left"));
			Assert.Equal(16, copy.Find("Buildings/Left_LOD/MeshBuildings_Left_LOD_1").GetComponent<MeshFilter>().sharedMesh.vertexCount);
			Assert.Equal(2, copy.Find("Buildings/LOD/Building_03").GetComponent<LODGroup>().GetLODs().Length);
			// GetFiles returns names in no set order, so they are sorted before being compared
			// with the five expected meshes: two LOD levels per building side and one props
			// placeholder.
			Assert.Equal(new[] { "MeshBuildings_Left_LOD_0.asset", "MeshBuildings_Left_LOD_1.asset", "MeshBuildings_Right_LOD_0.asset", "MeshBuildings_Right_LOD_1.asset", "MeshProps_Placeholder.asset" },
				Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(name => name));
			// The saved prefab is read as text, and its mesh reference is found by its m_Mesh
			// line.
			Assert.Contains("m_Mesh: MeshProps_Placeholder", File.ReadAllText(folder + ".prefab"));

			Run("call LODCreator.ClearFolder");
			// ClearFolder must delete the folder itself, not only its files.
			Assert.False(Directory.Exists(folder));
		});
	}

	[Fact]
	public void OptimizeTileMergesATileWithBuildingsOnOneSideOnly()
	{
		InTheProjectFolder(() =>
		{
			// Both sides are set to merge, but the source tile's buildings stand on the right only.
			Object.DestroyImmediate(GameAssets.LodSourceTile.transform.Find("Buildings/Left").gameObject);
			Assert.Equal("called LODCreator.OptimizeTile", Run("call LODCreator.OptimizeTile"));

			Transform copy = Object.FindObjectsOfType<TileDecoration>().Single(tile => tile.name == "TownDecorationSource_Optimized").transform;
			Assert.Null(copy.Find("Buildings/Right"));
			Assert.Null(copy.Find("Buildings/Left_LOD"));
			Assert.Equal(16, copy.Find("Buildings/Right_LOD/MeshBuildings_Right_LOD_1").GetComponent<MeshFilter>().sharedMesh.vertexCount);
			Assert.True(File.Exists("Assets/__ChickenTown/Resources/Tiles/Town/Decoration/Small/TownDecorationSource_Optimized.prefab"));
		});
	}

	// The editor's paths are relative to the project folder: here the test's own folder.
	private void InTheProjectFolder(Action editor_work)
	{
		string project = Environment.CurrentDirectory;
		// CreateDirectory creates the folder if it is missing and returns it, so FullName is its
		// absolute path.
		Environment.CurrentDirectory = Directory.CreateDirectory(DataPath).FullName;
		try
		{
			editor_work();
		}
		finally
		{
			// The previous directory is restored even when the work throws, so later tests do not
			// run in this folder.
			Environment.CurrentDirectory = project;
		}
	}
}
