using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A run in a development build, the tutorials done. The start tile ends at z 60. Played on
/// TownEasySmall1 every tile, 60 long, holds six eggs in the left lane from z 10, six in the right
/// lane from z 25, a block in the middle lane at z 35, an item spawner in the left lane at z 45 and
/// a hydrant on the left pavement at z 15.
/// </summary>
public abstract class RunTest : GameTest
{
	// The tutorials are marked done before the level loads, so no tutorial tile is on the track.
	protected RunTest() : base(debug_build: true, "call PlayerProgressionManager.CompleteTutorials")
	{
	}

	protected MainPlayer Player
	{
		get { return MainPlayer.Instance; }
	}

	protected float LaneSize
	{
		get { return OptionsManager.Instance.Data.LaneSize; }
	}

	// The score but the distance's share: eggs and bonuses.
	protected int BonusScore
	{
		get { return ScoreManager.Instance.CurrentScore.Value - ScoreManager.Instance.DistanceScore.Value; }
	}

	protected void Play()
	{
		Assert.Equal("tapped playButton", Run("tap playButton"));
		RunWhile(() => GameManager.Instance.State.Value != GameState.Running);
	}

	// Every tile of the new run is the given one: the track is rebuilt with the forced tile by a replay.
	protected void PlayOn(string tile)
	{
		Run("set TileManager.__debugForcedTilePrefab " + tile);
		Play();
		Run("tap pauseButton");
		Run("tap replayButton");
		RunWhile(() => GameManager.Instance.State.Value != GameState.Cinematic);
		RunWhile(() => GameManager.Instance.State.Value != GameState.Running);
	}

	protected void RunTo(float z)
	{
		RunWhile(() => Player.transform.position.z < z);
	}

	protected void RunWhile(System.Func<bool> condition)
	{
		WaitFor(() => !condition(), 90.0f, 0.03f);
	}
}

public class ControlsTests : RunTest
{
	[Fact]
	public void ArrowsAndSwipesChangeLaneJumpAndSlide()
	{
		Play();
		BoxCollider body = Player.GetComponent<BoxCollider>();
		float height = body.size.y;

		Run("key LeftArrow");
		Run("wait 0.6");
		Assert.Equal(-LaneSize, Player.transform.position.x, 3);
		Run("swipe right");
		Run("wait 0.6");
		Assert.Equal(0.0f, Player.transform.position.x, 3);

		Run("key UpArrow");
		Run("wait 0.3");
		Assert.True(Player.transform.position.y > 1.0f);
		Run("wait 1");
		Assert.Equal(0.0f, Player.transform.position.y);
		Assert.IsType<RunningState>(Player.Movement.CurrentState);

		Run("swipe down");
		Run("wait 0.2");
		Assert.IsType<SlidingState>(Player.Movement.CurrentState);
		Assert.True(body.size.y < height);
		Run("wait 1");
		Assert.IsType<RunningState>(Player.Movement.CurrentState);
		Assert.Equal(height, body.size.y);

		// Down in the air dives into a slide on landing.
		Run("key UpArrow");
		Run("wait 0.2");
		Run("key DownArrow");
		Run("wait 0.4");
		Assert.Equal(0.0f, Player.transform.position.y);
		Assert.IsType<SlidingState>(Player.Movement.CurrentState);
	}

	[Theory]
	[InlineData("LeftArrow", -1)]
	[InlineData("RightArrow", 1)]
	public void TheLaneStopsAtTheSide(string key, int side)
	{
		Play();
		for (int i = 0; i < 3; i++)
		{
			Run("key " + key);
			Run("wait 0.6");
		}
		Assert.Equal(side, Player.Movement.CurrentLane.Value);
		Assert.Equal(side * LaneSize, Player.transform.position.x, 3);
	}

	[Fact]
	public void UpDuringADiveKeepsTheDiveFalling()
	{
		Play();
		Run("key UpArrow");
		Run("wait 0.5");
		Run("key DownArrow");
		Run("wait 0.2");
		float height = Player.transform.position.y;
		Run("key UpArrow");
		Run("wait 0.04");
		Assert.True(Player.transform.position.y < height);
	}
}

public class NearMissTests : RunTest
{
	[Fact]
	public void DodgingTheBlockAtTheLastMomentAddsTheBonus()
	{
		// Level 3 has a near-miss mission; scores count times the level.
		Run("set PlayerProgressionManager.__levelReset 3");
		Run("call PlayerProgressionManager.ResetPlayerLevel");
		PlayOn("TownEasySmall1");
		MissionData near_miss = MissionManager.Instance.Missions.Value.Single(mission => mission.Type == MissionEventType.DodgeBarely);
		RunTo(91.0f);
		Assert.Equal(0, BonusScore);

		Run("key LeftArrow");
		Run("wait 0.5");
		Assert.Equal(Player.Movement.ScoreByDodge * 3, BonusScore);
		Assert.True(Screen().ContainsKey("nearMissText"));
		Assert.Equal(1.0f / 3.0f, near_miss.Completion, 3);
		Assert.True(Player.IsAlive.Value);
	}

	[Fact]
	public void SlidingIntoTheBlockAddsNoBonus()
	{
		PlayOn("TownEasySmall1");
		RunTo(91.0f);
		Run("key DownArrow");
		RunWhile(() => Player.IsAlive.Value);
		Assert.Equal(0, BonusScore);
	}
}

public class ObstacleTests : RunTest
{
	[Fact]
	public void RunningIntoTheBlockKills()
	{
		PlayOn("TownEasySmall1");
		RunWhile(() => Player.IsAlive.Value);

		Assert.IsType<DeadState>(Player.Movement.CurrentState);
		Assert.Equal("Died", Player.GetComponent<AudioSource>().clip.name);
		Assert.InRange(Player.transform.position.z, 94.0f, 95.0f);
	}

	[Fact]
	public void HittingTheBlockSideTurnsBackToThePreviousLane()
	{
		PlayOn("TownEasySmall1");
		Run("key LeftArrow");
		RunTo(94.9f);
		Run("key RightArrow");
		Run("wait 0.2");
		Assert.Equal(-1, Player.Movement.CurrentLane.Value);
		Run("wait 0.5");
		Assert.Equal(-LaneSize, Player.transform.position.x, 3);
		Assert.True(Player.IsAlive.Value);
	}

	[Fact]
	public void HittingTheSideOfTheOncomingCarCountsTheBump()
	{
		// Level 20 has the bump mission. Bars in every lane at z 30 of each tile; a car comes down
		// the left lane to meet the player at z 35.
		Run("set PlayerProgressionManager.__levelReset 20");
		Run("call PlayerProgressionManager.ResetPlayerLevel");
		PlayOn("TownMediumSmall2");
		MissionData bump = MissionManager.Instance.Missions.Value.Single(mission => mission.Type == MissionEventType.BumpOnMovingObstacle);
		RunTo(84.5f);
		Run("key DownArrow");
		RunTo(94.8f);
		Run("key LeftArrow");
		Run("wait 0.5");
		Assert.Equal(0, Player.Movement.CurrentLane.Value);
		Assert.True(Player.IsAlive.Value);
		Assert.Equal(1.0f, bump.Completion);
	}

	[Fact]
	public void TheSewerDeathFloorKillsInAHole()
	{
		// The sewer item of the cheats lies on the start tile; every sewer tile has holes in the
		// right lane from z 20 to 26.
		Run("call PlayerProgressionManager.RemoveFirstRun");
		Run("set CheatManager.enabled true");
		Run("key S");
		Run("set TileManager.__debugForcedTilePrefab SewerHoles");
		Play();
		RunWhile(() => TileManager.Instance.CurrentLevelData.Type != LevelType.Sewer || !Player.Input.enabled || Player.transform.position.z < 70.0f);
		Run("key RightArrow");
		RunWhile(() => Player.IsAlive.Value);
		Assert.InRange(Player.transform.position.z, 80.0f, 86.0f);
	}

	[Fact]
	public void ACrouchZoneKeepsTheSlideUnderTheBar()
	{
		// Bars in every lane at z 30 of each tile, their crouch zones from z 29.25.
		PlayOn("TownMediumSmall2");
		RunTo(84.5f);
		Run("key DownArrow");
		RunTo(91.0f);
		Assert.IsType<SlidingState>(Player.Movement.CurrentState);
		RunTo(95.0f);
		Assert.True(Player.IsAlive.Value);
	}
}

public class EggTests : RunTest
{
	[Fact]
	public void RunningThroughAnEggLineCollectsItsEggsAndReturnsThemToThePool()
	{
		PlayOn("TownEasySmall1");
		EggPath line = Object.FindObjectsOfType<EggPath>().Single(path => path.transform.position == new Vector3(-LaneSize, 0.0f, 70.0f));
		Egg[] eggs = line.GetComponentsInChildren<Egg>();
		Assert.Equal(6, eggs.Length);

		Run("key LeftArrow");
		RunTo(84.0f);
		Assert.Equal(6, ScoreManager.Instance.EggCount.Value);
		Assert.Equal(6, BonusScore);
		Assert.Equal("6", Screen()["eggCountText"]);
		Run("wait 1");
		Assert.Equal(0, line.transform.childCount);
		Assert.All(eggs, egg => Assert.Same(PoolManager.Instance.transform.Find("Pools/Egg"), egg.transform.parent));
	}

	[Fact]
	public void LaneSwitchAndJumpPathsPlaceTheirEggs()
	{
		// A lane switch from the middle lane at z 3, a jump arc in the right lane at z 45.
		PlayOn("TownMediumSmall1");
		EggPath[] paths = Object.FindObjectsOfType<EggPath>().OrderBy(path => path.transform.position.z).ToArray();
		Vector3[] lane_switch = paths.First(path => path.name == "EggPathX").GetComponentsInChildren<Egg>().Select(egg => egg.transform.position).ToArray();
		Vector3[] arc = paths.First(path => path.name == "EggPathT").GetComponentsInChildren<Egg>().Select(egg => egg.transform.position).ToArray();

		Assert.Equal(8, lane_switch.Length);
		Assert.Equal(0.0f, lane_switch[0].x);
		Assert.Equal(LaneSize, lane_switch[7].x, 3);
		Assert.Equal(5, arc.Length);
		Assert.Equal(0.0f, arc[0].y, 3);
		Assert.True(arc[2].y > 1.0f);
	}

	[Fact]
	public void EggsCountTimesTheLevelAndTheDoubleScoreBonus()
	{
		// The item spawners give the double score at their spawn chance.
		Run("set PlayerProgressionManager.__levelReset 3");
		Run("call PlayerProgressionManager.ResetPlayerLevel");
		Run("set CheatData.UnlockItems true");
		Run("set CheatData.ForcedItem DoubleScoreItem");
		PlayOn("TownEasySmall1");
		Run("key LeftArrow");
		RunTo(100.0f);
		Assert.Equal(6, ScoreManager.Instance.EggCount.Value);
		Assert.Equal(6 * 3, BonusScore);

		RunWhile(() => ScoreManager.Instance.DoubleScoreBonus.Value == 1);
		int eggs = ScoreManager.Instance.EggCount.Value;
		int score = BonusScore;
		RunTo(Player.transform.position.z + 40.0f);
		Assert.Equal(eggs + 6 * 2, ScoreManager.Instance.EggCount.Value);
		Assert.Equal(score + 6 * 2 * 3, BonusScore);
	}

	[Theory]
	[InlineData("effectPrefab")]
	[InlineData("fxMultiplierPrefab")]
	public void AnEggWithoutOneOfItsEffectsStillGoesBackToThePool(string effect)
	{
		// The egg prefab loses the effect before the pools are filled.
		Start("call PlayerProgressionManager.CompleteTutorials", "set Egg." + effect + " null");
		PlayOn("TownEasySmall1");
		EggPath line = Object.FindObjectsOfType<EggPath>().Single(path => path.transform.position == new Vector3(-LaneSize, 0.0f, 70.0f));
		Egg[] eggs = line.GetComponentsInChildren<Egg>();

		Run("key LeftArrow");
		RunTo(84.0f);
		Assert.Equal(6, ScoreManager.Instance.EggCount.Value);
		Run("wait 1");
		Assert.All(eggs, egg => Assert.Same(PoolManager.Instance.transform.Find("Pools/Egg"), egg.transform.parent));
	}
}

public class ReviveTests : RunTest
{
	private Dictionary<string, string> DieAndSeeTheOffer()
	{
		RunWhile(() => !Player.IsAlive.Value);
		RunWhile(() => Player.IsAlive.Value);
		Run("wait 2.5");
		return Screen();
	}

	[Fact]
	public void PayingOneGemRevivesThePlayerInvulnerableAndTheRunGoesOn()
	{
		Run("call PlayerProgressionManager.RemoveFirstRun");
		Play();
		Dictionary<string, string> offer = DieAndSeeTheOffer();
		Assert.Equal("1", offer["TextElement"]);
		Assert.Equal("interactable", offer["button skipReviveButton"]);

		Run("tap ButtonElement");
		Assert.Equal(4, CurrencyManager.Instance.HardCurrencyAmount.Value);
		RunWhile(() => GameManager.Instance.State.Value != GameState.Running);
		Assert.True(Player.IsAlive.Value);
		Assert.True(Player.IsInvulnerable);
		Assert.IsType<RunningState>(Player.Movement.CurrentState);
		float z = Player.transform.position.z;
		Run("wait 3");
		Assert.True(Player.transform.position.z > z + 20.0f);
		Assert.True(Screen().ContainsKey("button pauseButton"));
		Run("wait 3");
		Assert.False(Player.IsInvulnerable);
	}

	[Fact]
	public void TheReviveCostDoublesAndCannotBeClickedWhenUnaffordable()
	{
		Run("call PlayerProgressionManager.RemoveFirstRun");
		Play();
		Assert.Equal("1", DieAndSeeTheOffer()["TextElement"]);
		Run("tap ButtonElement");
		Assert.Equal("2", DieAndSeeTheOffer()["TextElement"]);
		Run("tap ButtonElement");
		Assert.Equal(2, CurrencyManager.Instance.HardCurrencyAmount.Value);

		Dictionary<string, string> offer = DieAndSeeTheOffer();
		Assert.Equal("4", offer["TextElement"]);
		Assert.Equal("not interactable", offer["button ButtonElement"]);
	}

	[Fact]
	public void TheFirstRunOffersNoRevive()
	{
		Play();
		Dictionary<string, string> screen = DieAndSeeTheOffer();
		Assert.False(screen.ContainsKey("button ButtonElement"));
		Assert.Equal("interactable", screen["button replayButton"]);
		Assert.Equal(0, PlayerPrefs.GetInt("IsFirstRun"));

		Run("tap replayButton");
		RunWhile(() => GameManager.Instance.State.Value != GameState.Running);
		Assert.Equal("1", DieAndSeeTheOffer()["TextElement"]);
	}
}

public class EndOfRunTests : RunTest
{
	[Fact]
	public void SkipAndTimeoutOpenTheSummaryThenReplayAndHome()
	{
		// The six eggs in the left lane, then the block in the middle one.
		Run("call PlayerProgressionManager.RemoveFirstRun");
		PlayOn("TownEasySmall1");
		Run("key LeftArrow");
		RunTo(86.0f);
		Run("key RightArrow");
		RunWhile(() => Player.IsAlive.Value);
		Run("wait 2.5");
		Run("tap skipReviveButton");
		Run("wait 0.5");
		int score = ScoreManager.Instance.CurrentScore.Value;
		Dictionary<string, string> summary = Screen();
		Assert.Equal("Score: " + score, summary["scoreText"]);
		Assert.Equal("Eggs: 6", summary["eggCountText"]);
		Assert.Equal("Distance: " + ScoreManager.Instance.Distance.Value + " m", summary["distanceText"]);
		Assert.Equal("High score: " + score, summary["highScoreText"]);
		Assert.Equal(506, CurrencyManager.Instance.SoftCurrencyAmount.Value);
		Assert.Equal(score, PlayerPrefs.GetInt("HighScore"));
		Assert.Equal("6", PlayerPrefs.GetString("MissionsProgression").Split('/')[1]);

		// A run without eggs scores less: the high score stays.
		Run("tap replayButton");
		RunWhile(() => GameManager.Instance.State.Value != GameState.Running);
		Assert.Equal(0, ScoreManager.Instance.EggCount.Value);
		RunWhile(() => GameManager.Instance.State.Value != GameState.Dead);
		Run("wait 0.5");
		Assert.True(ScoreManager.Instance.CurrentScore.Value < score);
		Assert.Equal("High score: " + score, Screen()["highScoreText"]);

		Run("tap homeButton");
		RunWhile(() => GameManager.Instance.State.Value != GameState.Home);
		Run("wait 1");
		Assert.Equal("interactable", Screen()["button playButton"]);
		Assert.Equal(score, PlayerProgressionManager.Instance.HighScore.Value);
	}
}

public class PauseTests : RunTest
{
	[Fact]
	public void PauseListsTheMissionsAndResumeCountsDownThenReplayAndHome()
	{
		Play();
		Run("tap pauseButton");
		Assert.Equal(0.0f, Time.timeScale);
		Assert.Equal(3, Run("screen").Split('\n').Count(line => line.StartsWith("text descriptionText")));
		float z = Player.transform.position.z;
		float speed = Player.Movement.Speed;
		Run("wait 1");
		Assert.Equal(z, Player.transform.position.z);
		Assert.Equal(speed, Player.Movement.Speed);

		Run("tap resumeButton");
		Run("wait 0.2");
		Assert.Equal("3", Screen()["text"]);
		Assert.Equal(GameState.Paused, GameManager.Instance.State.Value);
		RunWhile(() => GameManager.Instance.State.Value != GameState.Running);
		Assert.Equal(1.0f, Time.timeScale);
		Run("wait 1");
		Assert.True(Player.transform.position.z > z);

		Run("tap pauseButton");
		Run("tap replayButton");
		RunWhile(() => GameManager.Instance.State.Value != GameState.Cinematic);
		Assert.True(Player.transform.position.z < z);
		RunWhile(() => GameManager.Instance.State.Value != GameState.Running);

		Run("tap pauseButton");
		Run("tap homeButton");
		RunWhile(() => GameManager.Instance.State.Value != GameState.Home);
		Run("wait 1");
		Assert.Equal("interactable", Screen()["button playButton"]);
	}

	[Fact]
	public void PausingTwiceStillResumesTheRun()
	{
		Play();
		Run("tap pauseButton");
		Run("call GameManager.PauseGame");
		Run("tap resumeButton");
		RunWhile(() => Time.timeScale == 0.0f);
		Assert.Equal(GameState.Running, GameManager.Instance.State.Value);
	}
}

public class WindowStackTests : RunTest
{
	[Fact]
	public void EscapeClosesTheStoreBackToTheMenuAndTheMessageBoxRunsItsButtons()
	{
		Run("tap buySoftCurrencyButton");
		Run("wait 0.5");
		Assert.False(Screen().ContainsKey("button playButton"));
		Run("key Escape");
		Run("wait 0.5");
		Assert.Equal("interactable", Screen()["button playButton"]);

		// The soft pack's buy button asks first.
		Run("tap buyHardCurrencyButton");
		Run("wait 0.5");
		List<string> lines = Run("screen").Split('\n').ToList();
		int soft_pack = lines.Take(lines.IndexOf("text titleText: Handful of eggs")).Count(line => line == "button button (interactable)") + 1;
		Run("tap button " + soft_pack);
		Run("wait 0.1");
		Assert.Equal("Buy this pack of eggs?", Screen()["contentText"]);
		Run("tap cancelButton");
		Run("wait 0.1");
		Assert.False(Screen().ContainsKey("contentText"));
		Assert.Equal(500, CurrencyManager.Instance.SoftCurrencyAmount.Value);
		Run("tap button " + soft_pack);
		Run("tap okButton");
		Run("wait 0.1");
		Assert.Equal(1500, CurrencyManager.Instance.SoftCurrencyAmount.Value);
	}

	[Fact]
	public void ClosingTheLastPanelBringsBackTheHudInGame()
	{
		Play();
		Run("tap pauseButton");
		Run("tap settingsButton");
		Run("wait 0.1");
		Dictionary<string, string> settings = Screen();
		Assert.True(settings.ContainsKey("button languageButtonFrench"));
		Assert.False(settings.ContainsKey("button resumeButton"));

		Run("key Escape");
		Run("wait 0.1");
		Assert.Equal("interactable", Screen()["button resumeButton"]);
		Assert.Equal(GameState.Paused, GameManager.Instance.State.Value);
	}
}

public class LevelGenerationTests : RunTest
{
	// A limit of zero or less is none: the sewer lays its big tile after two small ones, and no
	// end tile.
	[Theory]
	[InlineData(-1)]
	[InlineData(0)]
	public void ALevelWithNoDistanceLimitGoesOnWithItsBigTiles(int max_distance)
	{
		Play();
		string[] tiles = TransitionToSewer(max_distance);
		Assert.DoesNotContain("SewerEnd", tiles);
		Assert.Equal("SewerBig1", tiles[2]);
	}

	[Fact]
	public void ASmallTileForcedAtTheLevelEndLeavesTheBigTileToTheNextVisit()
	{
		Play();
		// The limit of 180 ends the level after three small tiles; the third, forced small so as
		// not to overshoot, came when the big tile was due.
		string[] tiles = TransitionToSewer(180);
		Assert.Equal(4, tiles.Length);
		Assert.Equal("SewerEnd", tiles[3]);
		Assert.Equal("SewerBig1", TransitionToSewer(-1)[0]);
	}

	// The gameplay tiles laid by a transition to the sewer, the track laid 300 ahead of the player.
	private string[] TransitionToSewer(int max_distance)
	{
		Run("set TileManager.tileInstantiationDistance 300");
		Player.Input.Deactivate();
		TileManager.Instance.StartCoroutine(TileManager.Instance.TransitionToLevel(GameAssets.Sewer, new TileManager.LevelGenerationOptions { GameplayTilesGenerationMaxDistance = max_distance }));
		RunWhile(() => !Player.Input.enabled);
		return Object.FindObjectsOfType<Tile>().Where(tile => !tile.name.StartsWith("SewerTransition")).OrderBy(tile => tile.transform.position.z).Select(tile => tile.name.Replace("(Clone)", "")).ToArray();
	}
}

public class CameraTests : RunTest
{
	[Fact]
	public void TheSewerOpensWithTheCameraSettledBehindThePlayer()
	{
		// The cheats' sewer item lies on the start tile at z 25, in the middle lane: the player
		// takes it while switching to the left lane.
		Run("set CheatManager.enabled true");
		Run("key S");
		Play();
		RunTo(23.0f);
		Run("key LeftArrow");
		RunWhile(() => Player.ActiveItemEffects.Count == 0);
		Transform camera = FollowCamera.Instance.transform;

		// The player, idle through the change of level, starts the sewer in the middle lane, and
		// the camera with him.
		RunWhile(() => Player.Movement.CurrentState is IdleState);
		Run("wait 0.1");
		Assert.Equal(0.0f, camera.position.x, 2);

		// Once the screen clears, the camera follows the croco's pursuit without moving on.
		RunWhile(() => !Player.Input.enabled);
		float height = camera.position.y;
		Run("wait 1");
		Assert.Equal(height, camera.position.y, 2);
		Assert.True(Player.IsAlive.Value);
	}
}
