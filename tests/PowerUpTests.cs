/*
 * Plays full runs in a development build and checks power-ups, the special items behind the HUD
 * buttons, the sewer and clouds detours, pursuits, track decoration, the curved world and a HUD
 * tween against the game's live state. Most tests first call Play, which completes the tutorials,
 * runs the given console settings, taps playButton and waits four seconds. They then advance time
 * through RunUntil, which on each tenth of a second waits, taps closeButton and lets Drive steer.
 * Drive reads the scene afresh on every call (obstacle colliders on layer 8, the current pursuer,
 * DeathFloor raycasts), scores the three lanes and sends at most one arrow key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VacuumShaders.CurvedWorld;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Power-ups, special items, the sewer and clouds detours, pursuits, the track's decoration and the
/// curved world, in a development build, played by a careful player (Drive).
/// </summary>
public class PowerUpTests : GameTest
{
	public PowerUpTests() : base(debug_build: true)
	{
	}

	[Fact]
	public void MagnetPullsTheEggsOfTheOtherLanesWhileItsHudTimerRunsOut()
	{
		// Every tile carries an item spawner and eggs in the side lanes only.
		Play("set TileManager.__debugForcedTilePrefab TownEasySmall1", "set NoCheatData.UnlockItems true", "set NoCheatData.ForcedItem MagnetItem", "set NoCheatData.DisableObstacles true");
		// PickUp steers toward the lane of the nearest item ahead until a Magnet effect is on the
		// player, and gives false after 90 seconds.
		Assert.True(PickUp(ItemEffectType.Magnet));
		// Turning items off after the pickup keeps new items out of the run while the effect's end
		// is awaited.
		Run("set NoCheatData.DisableItems true");
		Assert.Contains("image timerImage fill", Run("screen"));
		// Eggs lie only in the side lanes and the wanted lane ()=>0 keeps the player in the
		// middle, so any rise in EggCount below comes from the magnet's pull.
		int eggs = ScoreManager.Instance.EggCount.Value;

		Assert.True(RunUntil(() => MainPlayer.Instance.ActiveItemEffects.Count == 0, 15.0f, () => 0));

		Assert.True(ScoreManager.Instance.EggCount.Value > eggs);
		Assert.DoesNotContain("timerImage", Run("screen"));
		// The eggs already on their way still arrive; then no more come from the side lanes.
		RunUntil(() => false, 1.0f, () => 0);
		eggs = ScoreManager.Instance.EggCount.Value;
		RunUntil(() => false, 6.0f, () => 0);
		Assert.Equal(eggs, ScoreManager.Instance.EggCount.Value);
		// A pool whose objects were sent back twice would fail here.
		Assert.True(EveryPoolHoldsItsObjectsOnce());
	}

	[Fact]
	public void ASecondPickupOfATypeEndsTheFirstAndDoubleScoreResetsAtItsEnd()
	{
		Play("set NoCheatData.DisableObstacles true");
		Place("DoubleScoreItem", 0, 10.0f);
		Place("DoubleScoreItem", 0, 40.0f);

		// Obstacles are off, so Drive without a wanted lane finds every lane clear and keeps the
		// player in the lane he is in.
		Assert.True(RunUntil(() => MainPlayer.Instance.ActiveItemEffects.Count == 1, 3.0f));
		ItemEffect first = MainPlayer.Instance.ActiveItemEffects[0];
		Assert.Equal(2, ScoreManager.Instance.DoubleScoreBonus.Value);
		// The first effect must end within 5 seconds, once the second item 30 units further on is
		// taken, yet the bonus stays 2 instead of adding up.
		Assert.True(RunUntil(() => first == null, 5.0f));
		Assert.Single(MainPlayer.Instance.ActiveItemEffects);
		Assert.Equal(2, ScoreManager.Instance.DoubleScoreBonus.Value);

		Assert.True(RunUntil(() => MainPlayer.Instance.ActiveItemEffects.Count == 0, 12.0f));
		// Only when the second effect ends does the bonus go back to 1.
		Assert.Equal(1, ScoreManager.Instance.DoubleScoreBonus.Value);
	}

	[Fact]
	public void ShieldAbsorbsOneHitAndTheObstacleGoesBackToItsPoolOnce()
	{
		// Every tile has a block in the middle lane, 35 units in.
		Play("set TileManager.__debugForcedTilePrefab TownEasySmall1");
		RunUntil(() => MainPlayer.Instance.transform.position.z > 300.0f, 40.0f);
		Place("ShieldItem", 0, 8.0f);
		// With lane 0 wanted and avoidance on, the player reaches the middle lane when it is clear
		// and takes the shield 8 units ahead.
		Assert.True(RunUntil(() => MainPlayer.Instance.ActiveItemEffects.Count == 1, 2.0f, () => 0));

		// Straight on into the block.
		RunUntil(() => MainPlayer.Instance.ActiveItemEffects.Count == 0, 8.0f, () => 0, false);

		// The result of the run above is ignored, so this check is what tells a used shield from a
		// timeout.
		Assert.Empty(MainPlayer.Instance.ActiveItemEffects);
		Assert.True(MainPlayer.Instance.IsAlive.Value);
		// Ten more seconds let the hit block leave the track before the pools are counted.
		RunUntil(() => false, 10.0f);
		Assert.True(EveryPoolHoldsItsObjectsOnce());
	}

	[Fact]
	public void RefillMakesTheSpecialItemsReadyAgainAndLeavesTheRunnerRunning()
	{
		Play("call PlayerProgressionManager.UnlockItems", "set NoCheatData.DisableObstacles true");
		// The HUD's special-item buttons are all named button, and the number picks one; the state
		// awaited next shows that the second one starts Midas.
		Run("tap button 2");
		Assert.True(RunUntil(() => Special(ItemEffectType.Midas).State.Value == SpecialEffectState.InCooldown, 8.0f));

		Place("RefillItem", 0, 6.0f);
		// Midas must be Ready within two seconds of the refill, skipping the rest of its cooldown.
		Assert.True(RunUntil(() => Special(ItemEffectType.Midas).State.Value == SpecialEffectState.Ready, 2.0f, () => 0));

		Run("wait 1");
		Assert.IsType<RunningState>(MainPlayer.Instance.Movement.CurrentState);
		// All three special-item buttons (1 Fly, 2 Midas, 3 cancel pursuit in these tests) must be
		// usable again.
		Assert.Equal(3, Run("screen").Split('\n').Count(line => line == "button button (interactable)"));
	}

	[Fact]
	public void MidasFromTheHudTurnsTheObstaclesToGoldThenCoolsDown()
	{
		// Every tile has a block in the middle lane.
		Play("call PlayerProgressionManager.UnlockItems", "set ItemManager.specialItemInitialCooldown 8", "set TileManager.__debugForcedTilePrefab TownEasySmall1");
		RunUntil(() => MainPlayer.Instance.transform.position.z > 300.0f, 40.0f);
		Assert.Equal("tapped button", Run("tap button 2"));

		// Straight on through the middle lane for the five seconds of gold.
		RunUntil(() => Special(ItemEffectType.Midas).State.Value != SpecialEffectState.InUse, 6.0f, () => 0, false);

		Assert.True(MainPlayer.Instance.IsAlive.Value);
		// At least one block must have turned into a gold statue that is still on the track.
		Assert.Contains(Object.FindObjectsOfType<PooledObject>(), statue => statue.name == "GoldStatue(Clone)");
		Assert.Equal(SpecialEffectState.InCooldown, Special(ItemEffectType.Midas).State.Value);
		Assert.True(RunUntil(() => Special(ItemEffectType.Midas).State.Value == SpecialEffectState.Ready, 10.0f));
		// Once Midas is Ready again, no statue may remain.
		Assert.DoesNotContain(Object.FindObjectsOfType<PooledObject>(), statue => statue.name == "GoldStatue(Clone)");
		Assert.Equal(3, Run("screen").Split('\n').Count(line => line == "button button (interactable)"));

		// A second use sends back only its own statues.
		Run("tap button 2");
		// With avoidance off the player holds the middle lane, where the blocks are, while gold is
		// on; the three seconds after it let its statues go back before the pools are counted.
		Assert.True(RunUntil(() => Special(ItemEffectType.Midas).State.Value == SpecialEffectState.InCooldown, 6.0f, () => 0, false));
		RunUntil(() => false, 3.0f);
		Assert.True(EveryPoolHoldsItsObjectsOnce());
	}

	[Fact]
	public void FlyGoesFromReadyToInUseToCooldownOfTheInitialLessTheReductionLevelToReady()
	{
		Run("call PlayerProgressionManager.UnlockItems");
		Run("call CurrencyManager.CheatAddCurrency");
		Run("tap buySoftCurrencyButton");
		Run("wait 1");
		// The ninth store element: Cooldown Reduction, level 1 (10 seconds).
		Assert.Equal("tapped button", Run("tap button 9"));
		// Start reloads the scene, so the run below relies on the purchase carrying over the
		// reload.
		Start();
		Play("set ItemManager.specialItemInitialCooldown 25", "set NoCheatData.DisableObstacles true");
		IItemSpecialEffect fly = Special(ItemEffectType.Fly);
		Assert.Equal(SpecialEffectState.Ready, fly.State.Value);

		float start_z = MainPlayer.Instance.transform.position.z;
		Run("tap button 1");
		Run("wait 1");
		Assert.Equal(SpecialEffectState.InUse, fly.State.Value);
		Assert.IsType<FlyingState>(MainPlayer.Instance.Movement.CurrentState);
		// A y above 3 after one second shows the player has left the ground.
		Assert.True(MainPlayer.Instance.transform.position.y > 3.0f);
		Assert.True(RunUntil(() => fly.State.Value == SpecialEffectState.InCooldown, 6.0f));
		// Its speed covers the flight distance in its life span, less the take-off.
		float flight_distance = ((FlyEffect)fly.ItemEffect).CurrentData.FlightDistance;
		// For example, with a FlightDistance of 100 the distance run from the tap to the start of
		// cooldown must lie between 85 and 105.
		Assert.InRange(MainPlayer.Instance.transform.position.z - start_z, flight_distance * 0.85f, flight_distance * 1.05f);
		// Time.time is taken as the cooldown begins, so the elapsed time measured below covers the
		// cooldown alone.
		float cooldown_start = Time.time;
		Assert.True(RunUntil(() => fly.State.Value == SpecialEffectState.Ready, 20.0f));

		// 25 seconds of initial cooldown less the 10 of level 1 gives 15, checked within 14.8 to
		// 15.3.
		Assert.InRange(Time.time - cooldown_start, 14.8f, 15.3f);
		Assert.IsType<RunningState>(MainPlayer.Instance.Movement.CurrentState);
		// Back on the ground: y must be 0 to two decimal places.
		Assert.Equal(0.0f, MainPlayer.Instance.transform.position.y, 2);
	}

	[Fact]
	public void SewerAccessLeadsThroughTheSewerWithTheCrocoBackToTownAtTheTownSpeedWithTheRewards()
	{
		// Level 24's third mission counts the sewer exits.
		Run("set PlayerProgressionManager.__levelReset 24");
		Run("call PlayerProgressionManager.ResetPlayerLevel");
		Play("call PlayerProgressionManager.UnlockItems", "set CheatManager.enabled true");
		int egg_boxes = PlayerProgressionManager.Instance.EggBoxCount.Value;
		// With cheats on, key S starts the sewer detour, which shows up as one active effect.
		Run("key S");
		Assert.True(RunUntil(() => MainPlayer.Instance.ActiveItemEffects.Count == 1, 3.0f, () => 0));
		// The town speed is read before the detour so it can be compared on the way back.
		float town_speed = MainPlayer.Instance.Movement.Speed;

		Assert.True(RunUntil(() => PursuerManager.Instance.CurrentPursuer.Value != null, 8.0f));
		Assert.Equal(LevelType.Sewer, TileManager.Instance.CurrentLevelData.Type);
		Assert.True(PursuerManager.Instance.CurrentPursuer.Value.IsInvincible);
		// The special-item buttons must be hidden in the sewer; the last check sees them back in
		// town.
		Assert.DoesNotContain("button button", Run("screen"));
		int score = ScoreManager.Instance.CurrentScore.Value;
		// The croco smashes the obstacles it meets: each goes back to its pool once.
		Assert.True(RunUntil(() => MainPlayer.Instance.transform.position.z > 330.0f, 40.0f));
		Assert.True(EveryPoolHoldsItsObjectsOnce());

		Assert.True(RunUntil(() => TileManager.Instance.CurrentLevelData.Type == LevelType.Town, 30.0f));
		// The speed in town after the sewer must match the earlier one to one decimal place.
		Assert.Equal(town_speed, MainPlayer.Instance.Movement.Speed, 1);
		Assert.True(RunUntil(() => PlayerProgressionManager.Instance.EggBoxCount.Value == egg_boxes + 1, 5.0f));
		// The score must have grown by at least 1000 times the level, 24000 here, from its value
		// in the sewer.
		Assert.True(ScoreManager.Instance.CurrentScore.Value >= score + 1000 * 24);
		// The last mission is the level's third; after one exit its amount reads 1.
		MissionData exit_sewer = MissionManager.Instance.Missions.Value.Last();
		Assert.Equal(MissionEventType.ExitSewer, exit_sewer.Type);
		Assert.Equal("1", exit_sewer.GetStringAmount());
		Assert.Contains("button button", Run("screen"));
	}

	[Fact]
	public void EnoughOilLeadsToATrolleyRideInTheCloudsSteeredByTiltingThenBackToTown()
	{
		// The cheat key C puts an oil can on the start tile.
		List<string> commands = new List<string> { "set CheatManager.enabled true", "set NoCheatData.DisableObstacles true" };
		// One key C press and one tenth-second wait per oil needed; a count of 3, for example,
		// adds six commands.
		for (int oil = 0; oil < OptionsManager.Instance.Data.CloudLevelAccessOilCount; oil++)
		{
			commands.AddRange(new string[] { "key C", "wait 0.1" });
		}
		// The world scale is taken before the run so that the trolley ride can be shown to leave
		// it unchanged.
		Vector3 player_scale = MainPlayer.Instance.transform.lossyScale;
		Play(commands.ToArray());

		Assert.True(RunUntil(() => MainPlayer.Instance.Movement.CurrentState is GyroState, 10.0f));
		Assert.Equal(LevelType.Clouds, TileManager.Instance.CurrentLevelData.Type);
		Trolley trolley = MainPlayer.Instance.Trolley;
		Assert.NotNull(trolley);
		Assert.Equal(player_scale, MainPlayer.Instance.transform.lossyScale);
		Assert.Equal(Vector3.one, trolley.transform.localScale);
		Run("tilt 0.5");
		Run("wait 1");
		// Each tilt must move the trolley past x 1 or x -1 within a second; tilt 0 then resets the
		// input before the long wait.
		Assert.True(trolley.transform.position.x > 1.0f);
		Run("tilt -0.5");
		Run("wait 1");
		Assert.True(trolley.transform.position.x < -1.0f);
		Run("tilt 0");

		// With no wanted lane and avoidance off, Drive sends no keys at all for the rest of the
		// ride.
		Assert.True(RunUntil(() => TileManager.Instance.CurrentLevelData.Type == LevelType.Town, 60.0f, null, false));
		// trolley == null turns true once Unity has destroyed the trolley.
		Assert.True(RunUntil(() => trolley == null, 3.0f));
		Assert.False(MainPlayer.Instance.IsInTrolley);
		Assert.IsType<RunningState>(MainPlayer.Instance.Movement.CurrentState);
	}

	[Fact]
	public void OilBelowTheCountIsOnlyCounted()
	{
		Play("set CheatManager.enabled true", "key C");

		Assert.Equal(1, ScoreManager.Instance.CollectedOilCount.Value);
		Assert.Empty(MainPlayer.Instance.ActiveItemEffects);
		Assert.Equal(LevelType.Town, TileManager.Instance.CurrentLevelData.Type);
		Assert.IsType<RunningState>(MainPlayer.Instance.Movement.CurrentState);
	}

	[Fact]
	public void PollyChasesThePlayerLaneByLaneAndCatchesHimWithNoObstacleToStopHer()
	{
		Play("set NoCheatData.UnlockPursuit true", "set TownLevelData.PursuitMinChanceTrigger 0", "set NoCheatData.DisableObstacles true");
		Assert.True(RunUntil(() => PursuerManager.Instance.CurrentPursuer.Value != null && PursuerManager.Instance.CurrentPursuer.Value.IsActive.Value, 30.0f));
		Pursuer polly = PursuerManager.Instance.CurrentPursuer.Value;
		Assert.Equal("1", Screen()["lifeCountText"]);

		// From the side lane the player passed her in to the middle one: she follows.
		Assert.NotEqual(0.0f, MainPlayer.Instance.transform.position.x);
		Run(MainPlayer.Instance.transform.position.x < 0.0f ? "key RightArrow" : "key LeftArrow");
		Run("wait 1.5");
		// After 1.5 seconds Polly's x must be 0 to one decimal place: she has moved into the
		// middle lane too.
		Assert.Equal(0.0f, polly.transform.position.x, 1);
		Assert.True(RunUntil(() => !MainPlayer.Instance.IsAlive.Value, 10.0f));
		// She must end up 0 to 2 units behind the player's z and no longer be active.
		Assert.InRange(MainPlayer.Instance.transform.position.z - polly.transform.position.z, 0.0f, 2.0f);
		Assert.False(polly.IsActive.Value);
	}

	[Fact]
	public void NoItemSpawnsOnThePursuitTiles()
	{
		Play("set NoCheatData.UnlockPursuit true", "set TownLevelData.PursuitMinChanceTrigger 0", "set NoCheatData.DisableObstacles true", "set NoCheatData.UnlockItems true", "set NoCheatData.ForcedItem MagnetItem");
		Assert.True(RunUntil(() => PursuerManager.Instance.CurrentPursuer.Value != null && PursuerManager.Instance.CurrentPursuer.Value.IsActive.Value, 30.0f));
		// Items are unlocked and forced: only the chase keeps the pursuit tiles' spawners empty.
		TileItemSpawner[] spawners = Object.FindObjectsOfType<TileItemSpawner>().Where(spawner => spawner.GetComponentInParent<Tile>().name.StartsWith("TownPursuit")).ToArray();
		Assert.NotEmpty(spawners);
		Assert.All(spawners, spawner => Assert.Equal(0, spawner.transform.childCount));
	}

	[Fact]
	public void AShieldTakesPollysCatchAndHurtsHer()
	{
		Play("set NoCheatData.UnlockPursuit true", "set TownLevelData.PursuitMinChanceTrigger 0", "set NoCheatData.DisableObstacles true");
		Assert.True(RunUntil(() => PursuerManager.Instance.CurrentPursuer.Value != null && PursuerManager.Instance.CurrentPursuer.Value.IsActive.Value, 30.0f));
		// The lane is round(x / LaneSize); for example, x 2.5 with a LaneSize of 2.5 gives lane 1,
		// so the shield lies 1 unit ahead in the player's own lane.
		Place("ShieldItem", Mathf.RoundToInt(MainPlayer.Instance.transform.position.x / OptionsManager.Instance.Data.LaneSize), 1.0f);
		int score = ScoreManager.Instance.CurrentScore.Value;

		// With avoidance off and no wanted lane, Drive sends no key, so the player holds his lane
		// while Polly closes in.
		Assert.True(RunUntil(() => PursuerManager.Instance.CurrentPursuer.Value == null, 10.0f, null, false));

		Assert.True(MainPlayer.Instance.IsAlive.Value);
		Assert.Empty(MainPlayer.Instance.ActiveItemEffects);
		// A defeated chaser must give at least the 100 points that the pursuit-chance test also
		// expects.
		Assert.True(ScoreManager.Instance.CurrentScore.Value >= score + 100);
	}

	[Fact]
	public void CancelPursuitFromTheHudDamagesTheActiveChaserOnly()
	{
		Play("call PlayerProgressionManager.UnlockItems", "set NoCheatData.UnlockPursuit true", "set TownLevelData.PursuitMinChanceTrigger 0", "set NoCheatData.DisableObstacles true");
		IItemSpecialEffect cancel_pursuit = Special(ItemEffectType.CancelPursuit);
		Run("tap button 3");
		// Tapped before any chaser is active, the item must stay Ready: the tap does not use it
		// up.
		Assert.Equal(SpecialEffectState.Ready, cancel_pursuit.State.Value);
		Assert.True(RunUntil(() => PursuerManager.Instance.CurrentPursuer.Value != null && PursuerManager.Instance.CurrentPursuer.Value.IsActive.Value, 30.0f));
		Pursuer polly = PursuerManager.Instance.CurrentPursuer.Value;

		Run("tap button 3");
		Run("wait 0.1");

		// Within a tenth of a second the chaser's life is 0 and the manager holds none.
		Assert.Equal(0, polly.Life.Value);
		Assert.Null(PursuerManager.Instance.CurrentPursuer.Value);
		Assert.True(RunUntil(() => cancel_pursuit.State.Value == SpecialEffectState.InCooldown, 2.0f));
		Assert.True(MainPlayer.Instance.IsAlive.Value);
	}

	[Fact]
	public void PursuitChanceRestartsAfterEachPursuitAndADefeatedChaserGivesItsScoreAndTheNextOneMoreLife()
	{
		// Reset 0, plus 0.5 per tile, trigger 0.5: after a pursuit the chance is 0, and one tile
		// brings it to 0.5, which meets the trigger.
		Play("set NoCheatData.UnlockPursuit true", "set TownLevelData.PursuitChanceResetPercentage 0", "set TownLevelData.PursuitChanceTileIncrementPercentage 0.5", "set TownLevelData.PursuitMinChanceTrigger 0.5");
		List<Tile> tiles = new List<Tile>();
		List<string> names = new List<string>();
		List<int> lives = new List<int>();
		Pursuer last = null;
		int score = 0;
		int pursuit_score = 0;
		Assert.True(RunUntil(() =>
		{
			// Each poll adds the tiles not seen before, sorted by z, so names follows the order in
			// which the tiles appeared.
			foreach (Tile tile in Object.FindObjectsOfType<Tile>().Where(tile => !tiles.Contains(tile)).OrderBy(tile => tile.transform.position.z))
			{
				tiles.Add(tile);
				names.Add(tile.name.Replace("(Clone)", ""));
			}
			Pursuer pursuer = PursuerManager.Instance.CurrentPursuer.Value;
			// A pursuer counts once, when it is first seen active; its Life is recorded then.
			if (pursuer != null && pursuer != last && pursuer.IsActive.Value)
			{
				last = pursuer;
				lives.Add(pursuer.Life.Value);
			}
			if (lives.Count == 1 && pursuit_score == 0 && pursuer == null)
			{
				// On the first poll after the first pursuer is gone, the score gained since the
				// previous poll is taken as the pursuit's score.
				pursuit_score = ScoreManager.Instance.CurrentScore.Value - score;
			}
			score = ScoreManager.Instance.CurrentScore.Value;
			return lives.Count == 2;
		}, 90.0f));

		// Polly, defeated by an obstacle, gave the pursuit score (with that of a step's distance).
		Assert.InRange(pursuit_score, 100, 105);
		Assert.Equal(new int[] { 1, 2 }, lives);
		// After the first pursuit the chance starts again from 0, and one tile takes it to the start.
		int first = names.IndexOf("TownStartPursuit");
		int second = names.IndexOf("TownStartPursuit", first + 1);
		// Skip and Take keep the names strictly between the two starts, and Single needs exactly
		// one of them to be something other than a TownPursuit tile.
		Assert.Single(names.Skip(first + 1).Take(second - first - 1), name => !name.StartsWith("TownPursuit"));
	}

	[Fact]
	public void BirdsCrossTheMenuAndTheTilesEnteredAndTheTunnelCountsForItsMission()
	{
		// Level 18's third mission counts the tunnels run under; no tutorial tile on the track.
		Run("call PlayerProgressionManager.CompleteTutorials");
		Run("set PlayerProgressionManager.__levelReset 18");
		Run("call PlayerProgressionManager.ResetPlayerLevel");
		// Each call looks again for the first moving decoration whose direct parent has the given
		// name.
		Func<string, DecorationMoveGameObject> bird_under = parent => Object.FindObjectsOfType<DecorationMoveGameObject>().FirstOrDefault(bird => bird.transform.parent.name == parent);
		DecorationMoveGameObject menu_bird = null;
		// Polled every tenth of a second for up to 60 steps (6 seconds) in the menu, before any
		// run.
		for (int step = 0; step < 60 && menu_bird == null; step++)
		{
			Run("wait 0.1");
			menu_bird = bird_under("StartTile");
		}
		Assert.NotNull(menu_bird);
		Assert.True(RunUntil(() => !menu_bird.gameObject.activeSelf, 9.0f));

		// Every new tile has the birds' decoration, then the tunnel's.
		Play("set TileManager.__debugForcedDecorationTilePrefab TownDecorationSmallA", "set NoCheatData.DisableObstacles true");
		DecorationMoveGameObject tile_bird = null;
		// The assignment inside the condition keeps the bird that was found for the checks that
		// follow.
		Assert.True(RunUntil(() => (tile_bird = bird_under("BirdSpawner")) != null, 45.0f));
		Assert.True(RunUntil(() => !tile_bird.gameObject.activeSelf, 3.5f));
		// Once inactive, the bird sits under a parent named Bird instead of BirdSpawner.
		Assert.Equal("Bird", tile_bird.transform.parent.name);

		Run("set TileManager.__debugForcedDecorationTilePrefab TownDecorationSmallB");
		MissionData tunnels = MissionManager.Instance.Missions.Value.Last();
		Assert.Equal(MissionEventType.UnderATunnel, tunnels.Type);
		// Two tunnels must be passed within 40 seconds.
		Assert.True(RunUntil(() => tunnels.GetStringAmount() == "2", 40.0f));

		// A hydrant laid on a tile goes back under its pool when the tile goes.
		PooledObject hydrant = null;
		Assert.True(RunUntil(() => (hydrant = Object.FindObjectsOfType<PooledObject>().FirstOrDefault(laid => laid.transform.parent != null && laid.transform.parent.name == "HydrantSpawner")) != null, 40.0f));
		Tile hydrant_tile = hydrant.GetComponentInParent<Tile>();
		Assert.True(RunUntil(() => hydrant_tile == null, 60.0f));
		// The tile must be destroyed, while the hydrant survives it under a parent named Hydrant.
		Assert.True(hydrant != null && hydrant.transform.parent.name == "Hydrant");
		RunUntil(() => false, 3.0f);
		Assert.True(EveryPoolHoldsItsObjectsOnce());
	}

	[Fact]
	public void ASpawnChanceGrowsAfterEachMissAndDropsAfterASpawnUntilAReset()
	{
		// Each roll draws one random value: the same seed gives the draws to compare with.
		Random.InitState(11);
		// The 40 values drawn from seed 11 are the ones CanInstantiateItem will draw once the seed
		// is set again.
		float[] draws = Enumerable.Range(0, 40).Select(i => Random.value).ToArray();
		Random.InitState(11);
		ItemData.SpawnChance data = GameAssets.Items.DefaultItemSpawnChance;
		float chance = data.SpawnChanceAtStart;
		foreach (float draw in draws)
		{
			bool spawns = draw < chance;
			Assert.Equal(spawns, ItemManager.Instance.CanInstantiateItem(ItemEffectType.Magnet));
			// A spawn lowers the chance by SpawnChanceReductionAtSpawn (not below 0), and a miss
			// raises it by SpawnChanceIncrement (not above 1); with a start of 0.3 and an
			// increment of 0.1, a draw of 0.35 misses and the chance becomes 0.4.
			chance = spawns ? Mathf.Max(0.0f, chance - data.SpawnChanceReductionAtSpawn) : Mathf.Min(1.0f, chance + data.SpawnChanceIncrement);
		}
		// A draw between the start chance and one increment above it must occur, so that the
		// growth can change an outcome.
		Assert.Contains(draws, draw => draw > data.SpawnChanceAtStart && draw < data.SpawnChanceAtStart + data.SpawnChanceIncrement);

		// Refill's reset: back to the chance at start (a draw between the two tells them apart).
		ItemManager.Instance.Reset();
		// The first seed from 1 to 1000 whose first draw falls on opposite sides of the start
		// chance and of the loop's final chance, so the outcome shows which of the two the reset
		// left.
		int seed = Enumerable.Range(1, 1000).First(s => { Random.InitState(s); float draw = Random.value; return draw < data.SpawnChanceAtStart != draw < chance; });
		Random.InitState(seed);
		bool at_start = Random.value < data.SpawnChanceAtStart;
		Random.InitState(seed);
		Assert.Equal(at_start, ItemManager.Instance.CanInstantiateItem(ItemEffectType.Magnet));
	}

	[Fact]
	public void CurvedWorldBendsAroundThePlayerEveryFrame()
	{
		CurvedWorld_Controller controller = Object.FindObjectOfType<CurvedWorld_Controller>();
		Assert.Same(MainPlayer.Instance.transform, controller.pivotPoint);
		Run("set CurvedWorldManager.axisX 4");
		Run("set CurvedWorldManager.distanceToStartEventX 20");
		Run("set CurvedWorldManager.distanceToStartEventY 12");
		Run("wait 0.1");
		Assert.Equal(new Vector3(4.0f, 0.0f), controller.bend);
		// Assert.Equal uses this Vector3's Equals, which compares each component exactly, unlike
		// == with its tolerance; the two-argument constructor leaves z at 0.
		Assert.Equal(new Vector3(20.0f, 12.0f), controller.bias);
	}

	[Fact]
	public void TheHudTweenReplayedFromItsCompletionActionRunsEachActionOnce()
	{
		// The pursuit element's heart, which flashes on each hit.
		SynoNix.UITweenGraphicsColor flash = CanvasManager.Instance.HUDPanel.GetComponentInChildren<SynoNix.UITweenGraphicsColor>(true);
		int first = 0, second = 0;

		flash.StartTween(() =>
		{
			first++;
			// The restart comes from inside the first completion action, and each counter must end
			// at exactly 1, so neither action may run twice.
			flash.StartTween(() => second++);
		});
		Run("wait 2");

		Assert.Equal((1, 1), (first, second));
	}

	[Fact]
	public void TheSewerDetourShrinksThePlayerUntilTheScreenIsDarkAndBringsHimBackAtFullSize()
	{
		Play("set CheatManager.enabled true");
		Vector3 scale = MainPlayer.Instance.transform.localScale;
		Run("key S");
		Assert.True(RunUntil(() => MainPlayer.Instance.ActiveItemEffects.Count == 1, 3.0f, () => 0));

		Run("wait 0.5");
		// Half a second into the detour the player is below half his x scale and still in town.
		Assert.True(MainPlayer.Instance.transform.localScale.x < scale.x * 0.5f);
		Assert.Equal(LevelType.Town, TileManager.Instance.CurrentLevelData.Type);
		Assert.True(RunUntil(() => PursuerManager.Instance.CurrentPursuer.Value != null, 8.0f));
		// Once the sewer's chaser exists, the scale must be back exactly.
		Assert.Equal(scale, MainPlayer.Instance.transform.localScale);
	}

	[Fact]
	public void MidasTakesItsLoopFxAwayAndPlaysItsEndFxWhenItsUseEnds()
	{
		Play("call PlayerProgressionManager.UnlockItems", "set NoCheatData.DisableObstacles true", "set NoCheatData.DisableItems true");
		Func<string, int> fx_count = name => Object.FindObjectsOfType<Fx>().Count(fx => fx.name == name);
		Run("tap button 2");
		Run("wait 0.1");
		Assert.Equal(1, fx_count("ItemLoopFx(Clone)"));

		Assert.True(RunUntil(() => Special(ItemEffectType.Midas).State.Value == SpecialEffectState.InCooldown, 8.0f));
		// A tenth of a second after the cooldown starts, the loop effect must be gone and one end
		// effect present.
		Run("wait 0.1");
		Assert.Equal(0, fx_count("ItemLoopFx(Clone)"));
		Assert.Equal(1, fx_count("ItemEndFx(Clone)"));
	}

	[Fact]
	public void ARefillTakenAsTheFlightStartsLeavesTheRunnerRunningWithoutTheRocket()
	{
		Play("call PlayerProgressionManager.UnlockItems", "set NoCheatData.DisableObstacles true");
		// The refill lies half a unit ahead in the player's own lane, so it is taken just as
		// button 1 starts the flight.
		Place("RefillItem", Mathf.RoundToInt(MainPlayer.Instance.transform.position.x / OptionsManager.Instance.Data.LaneSize), 0.5f);
		Run("tap button 1");
		Run("wait 0.5");

		Assert.Equal(SpecialEffectState.Ready, Special(ItemEffectType.Fly).State.Value);
		Assert.DoesNotContain(Object.FindObjectsOfType<PlayerProp>(), prop => prop.name == "Rocket(Clone)");
		Assert.IsType<RunningState>(MainPlayer.Instance.Movement.CurrentState);
		float z = MainPlayer.Instance.transform.position.z;
		Run("wait 0.5");
		// More than 2 units of z in half a second shows the player still running forward.
		Assert.True(MainPlayer.Instance.transform.position.z > z + 2.0f);
	}

	[Fact]
	public void PollyWhoFailedToCatchTheInvulnerablePlayerCatchesHimOnceHeIsNoLonger()
	{
		// Polly catches the player once; a gem revives him, invulnerable until the time is set to 0.
		Run("call PlayerProgressionManager.RemoveFirstRun");
		Play("set NoCheatData.UnlockPursuit true", "set TownLevelData.PursuitMinChanceTrigger 0", "set NoCheatData.DisableObstacles true", "set MainPlayer.invulnerableTime 600");
		Assert.True(RunUntil(() => !MainPlayer.Instance.IsAlive.Value, 60.0f));
		// The wait comes before ButtonElement is tapped, and that tap must find the button.
		Run("wait 2.5");
		Assert.Equal("tapped ButtonElement", Run("tap ButtonElement"));
		// Straight on in his lane, so she stays right behind him.
		Assert.True(RunUntil(() => PursuerManager.Instance.CurrentPursuer.Value != null && PursuerManager.Instance.CurrentPursuer.Value.IsActive.Value, 60.0f, null, false));
		Pursuer polly = PursuerManager.Instance.CurrentPursuer.Value;
		// She must come within 1 unit of his z, yet one second later he is still alive.
		Assert.True(RunUntil(() => MainPlayer.Instance.transform.position.z - polly.transform.position.z < 1.0f, 10.0f, null, false));
		RunUntil(() => false, 1.0f, null, false);
		Assert.True(MainPlayer.Instance.IsAlive.Value);

		Run("set MainPlayer.invulnerableTime 0");
		// With the time at 0 he must be caught within three seconds.
		Assert.True(RunUntil(() => !MainPlayer.Instance.IsAlive.Value, 3.0f, null, false));
	}

	// ---------------------------------------------------------------------------------------------

	private static IItemSpecialEffect Special(ItemEffectType type)
	{
		// First throws if no special effect of the type is listed.
		return ItemManager.Instance.ItemSpecialEffects.First(effect => effect.ItemEffect.TypeEffect == type);
	}

	/// <summary>
	/// Each pool counts as many objects to rent as it holds: none was sent back twice.
	/// </summary>
	private static bool EveryPoolHoldsItsObjectsOnce()
	{
		// Reads PoolManager's private instance field pools by reflection as a non-generic
		// IDictionary; GetField gives null when no such field exists, so renaming the field makes
		// this line throw.
		IDictionary pools = (IDictionary)typeof(PoolManager).GetField("pools", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(PoolManager.Instance);
		// A pool passes when its Count equals the number of children under its HierarchyParent;
		// Count 5 with 4 children, for example, fails.
		return pools.Values.Cast<ChickenPool>().All(pool => pool.Count == pool.HierarchyParent.childCount);
	}

	/// <summary>
	/// Puts an item from its pool on the track, in the lane, the distance ahead of the player.
	/// </summary>
	private void Place(string item_name, int lane, float distance)
	{
		// FindObjectsOfTypeAll also returns assets that are not in the scene, such as prefabs, so
		// the prefab can be found by name; First throws when none matches.
		Item prefab = Resources.FindObjectsOfTypeAll<Item>().First(item => item.name == item_name);
		// Lane 1 with a LaneSize of 2.5, for example, gives x 2.5, at ground height, the distance
		// ahead of the player's current z.
		PoolManager.Instance.Rent(prefab).transform.position = new Vector3(lane * OptionsManager.Instance.Data.LaneSize, 0.0f, MainPlayer.Instance.transform.position.z + distance);
	}

	/// <summary>
	/// Starts a run with the tutorials done, after the given console commands.
	/// </summary>
	private void Play(params string[] commands)
	{
		Run("call PlayerProgressionManager.CompleteTutorials");
		foreach (string command in commands)
		{
			Run(command);
		}
		Run("tap playButton");
		Run("wait 4");
	}

	/// <summary>
	/// Plays on, closing the unlock popups and steering as Drive does (or only to the wanted lane),
	/// until done or the seconds run out.
	/// </summary>
	private bool RunUntil(Func<bool> done, float seconds, Func<int?> wanted_lane = null, bool avoids = true)
	{
		// Each step plays 0.1 second, so 15 seconds allow about 150 steps; done is tested before
		// each step and once more for the result, so a condition met on the last step still
		// counts.
		for (float time = 0.0f; time < seconds && !done(); time += 0.1f)
		{
			Run("wait 0.1");
			// The tap's answer is ignored, so a step with no popup on screen costs nothing.
			Run("tap closeButton");
			// wanted_lane is called afresh on each step, so a lane that depends on the scene, as
			// in PickUp, keeps up with it.
			Drive(wanted_lane == null ? null : wanted_lane(), avoids);
		}
		return done();
	}

	/// <summary>
	/// Runs to the lane of the next item ahead until an effect of the type is on the player.
	/// </summary>
	private bool PickUp(ItemEffectType type)
	{
		return RunUntil(() => MainPlayer.Instance.ActiveItemEffects.Any(effect => effect.TypeEffect == type), 90.0f, () =>
		{
			float z = MainPlayer.Instance.transform.position.z;
			Item item = Object.FindObjectsOfType<Item>().Where(i => i.transform.position.z > z).OrderBy(i => i.transform.position.z).FirstOrDefault();
			// For example, x -2.4 with a LaneSize of 2.5 gives round(-0.96) = -1; with no item
			// ahead the result is null and Drive only avoids.
			return item == null ? (int?)null : Mathf.RoundToInt(item.transform.position.x / OptionsManager.Instance.Data.LaneSize);
		});
	}

	/// <summary>
	/// Plays as a careful player: keeps off obstacles, a waiting chaser and the holes of the floor
	/// (jumping or sliding where no lane is clear) and out of a lunging chaser's lane; goes to the wanted lane when clear.
	/// </summary>
	private void Drive(int? wanted = null, bool avoids = true)
	{
		float lane_size = OptionsManager.Instance.Data.LaneSize;
		Vector3 player = MainPlayer.Instance.MovingTransform.position;
		int lane = Mathf.RoundToInt(player.x / lane_size);
		Pursuer pursuer = PursuerManager.Instance.CurrentPursuer.Value;
		// Obstacles are the enabled, non-trigger box colliders on layer 8, gathered once per call.
		BoxCollider[] obstacles = Object.FindObjectsOfType<BoxCollider>().Where(c => c.gameObject.layer == 8 && c.enabled && !c.isTrigger).ToArray();
		// Gives the Obstacle of the nearest collider by min z whose box overlaps lane l widened
		// 0.9 to each side of its centre and lies from player z + from to player z + to; for lane
		// 1 with a LaneSize of 2.5 that is x from 1.6 to 3.4.
		Func<int, float, float, Obstacle> obstacle_in = (l, from, to) => obstacles
			.Where(c => c.bounds.max.x > l * lane_size - 0.9f && c.bounds.min.x < l * lane_size + 0.9f && c.bounds.max.z > player.z + from && c.bounds.min.z < player.z + to)
			.OrderBy(c => c.bounds.min.z).Select(c => c.GetComponentInParent<Obstacle>()).FirstOrDefault();
		// A chasing Polly is led into the obstacles: dodged late, they are in her way.
		float reach = pursuer != null && pursuer.IsActive.Value && !pursuer.IsInvincible ? 4.5f : 14.0f;
		// Casts 2 units down from 0.5 above the ground every 0.5 units ahead, short of to, and
		// looks for a DeathFloor hit; a to of 3 gives five rays, at 0.5 to 2.5.
		Func<int, float, bool> hole_in = (l, to) =>
		{
			RaycastHit hit;
			for (float dz = 0.5f; dz < to; dz += 0.5f)
			{
				if (Physics.Raycast(new Vector3(l * lane_size, 0.5f, player.z + dz), Vector3.down, out hit, 2.0f) && hit.collider.tag == "DeathFloor")
				{
					return true;
				}
			}
			return false;
		};
		// 0 clear, 1 the lunging chaser's lane, 2 to jump or slide, 3 blocked (a chaser waiting ahead
		// too), 4 off the track.
		Func<int, int> risk = l =>
		{
			// Lanes beyond -1 and 1 get the worst score.
			if (l < -1 || l > 1)
			{
				return 4;
			}
			Obstacle obstacle = obstacle_in(l, -1.5f, reach);
			// A hole in the next 10 units raises the score to at least 2, as an obstacle to jump
			// or slide does.
			int value = obstacle == null ? 0 : (obstacle.NeedsJump || obstacle.NeedsSlide ? 2 : 3);
			if (hole_in(l, 10.0f))
			{
				value = Math.Max(value, 2);
			}
			// A chaser only matters in its own lane.
			if (pursuer == null || Mathf.RoundToInt(pursuer.transform.position.x / lane_size) != l)
			{
				return value;
			}
			float chaser_z = pursuer.transform.position.z - player.z;
			// A chaser from 1.5 behind to 14 ahead blocks the lane whatever else is in it.
			if (chaser_z > -1.5f && chaser_z < 14.0f)
			{
				return 3;
			}
			return value == 0 && pursuer.IsActive.Value && pursuer.GetComponent<PursuerCrocoAttack>() != null ? 1 : value;
		};
		// step is -1, 0 or 1 toward the wanted lane; one key moves the player one lane.
		int step = wanted == null || wanted.Value == lane ? 0 : Math.Sign(wanted.Value - lane);
		if (!avoids)
		{
			if (step != 0)
			{
				Run(step < 0 ? "key LeftArrow" : "key RightArrow");
			}
			return;
		}
		// The wanted neighbour is taken when clear; otherwise the lane with the least risk * 3 +
		// distance wins. With the player in lane 0 and risks 0, 3, 2 for lanes -1, 0, 1, the
		// scores are 1, 9 and 7, so lane -1; OrderBy is stable, so a tie keeps the earlier lane.
		int target = step != 0 && risk(lane + step) == 0 ? lane + step : new int[] { -1, 0, 1 }.OrderBy(l => risk(l) * 3 + Math.Abs(l - lane)).First();
		step = Math.Sign(target - lane);
		// The side step is made only if the next lane has no obstacle from 1.5 behind to 4 ahead;
		// otherwise the player stays and may jump or slide.
		if (step != 0 && obstacle_in(lane + step, -1.5f, 4.0f) == null)
		{
			Run(step < 0 ? "key LeftArrow" : "key RightArrow");
			return;
		}
		// Within 6 units ahead a slide takes priority over a jump, and a hole in the next 3 units
		// also calls for a jump.
		Obstacle ahead = obstacle_in(lane, 0.0f, 6.0f);
		if (ahead != null && ahead.NeedsSlide)
		{
			Run("key DownArrow");
		}
		else if ((ahead != null && ahead.NeedsJump) || hole_in(lane, 3.0f))
		{
			Run("key UpArrow");
		}
	}
}
