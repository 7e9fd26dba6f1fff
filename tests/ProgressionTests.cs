/*
 * Exercises the progression features in a debug build by driving the game with text commands
 * through the GameTest harness ("tap", "wait", "key", "set", "call", "screen") and then checking
 * the manager singletons, the screen text and the PlayerPrefs keys. ProgressionTest gives each
 * test class two helpers: one starts a run that cannot end on an obstacle, and one reads a mission
 * from the current list. Several tests write PlayerPrefs and then call Start so that the game
 * reloads from those values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Missions, level-up, distance unlocks, tutorials and egg boxes, in a development build.
/// </summary>
public abstract class ProgressionTest : GameTest
{
	protected ProgressionTest() : base(debug_build: true)
	{
	}

	/// <summary>
	/// The tutorials are marked done before play is tapped, so the run starts without them. With
	/// obstacles off, the player survives the five seconds of waiting, and the run is already under
	/// way when the caller takes over.
	/// </summary>
	protected void PlayWithoutObstacles()
	{
		Run("call PlayerProgressionManager.CompleteTutorials");
		Run("set NoCheatData.DisableObstacles true");
		Run("tap playButton");
		Run("wait 5");
	}

	protected MissionData Mission(int index)
	{
		// The index follows the order of the current mission list. ElementAt throws if the index
		// is past the end, which happens at the last level, where the list is empty.
		return MissionManager.Instance.Missions.Value.ElementAt(index);
	}
}

public class MissionTests : ProgressionTest
{
	[Fact]
	public void JumpsCountAndAPaidMissionCompletesAndIsSaved()
	{
		PlayWithoutObstacles();
		Run("key UpArrow");
		Run("wait 2");
		Run("key UpArrow");
		Run("wait 2");
		Run("tap pauseButton");
		// The pause panel shows mission progress, and two jumps leave the bar at 0.40.
		Assert.Contains("image progressImage fill 0.40", Run("screen"));

		Run("tap completeButton");

		// Tapping complete pays for mission 0 and finishes it, leaving 4 hard currency.
		Assert.True(Mission(0).IsCompleted.Value);
		Assert.Equal(4, CurrencyManager.Instance.HardCurrencyAmount.Value);
		// The saved string holds one count per mission, each followed by '/', so the fourth split
		// element is empty; element 1 is left unchecked.
		string[] saved = PlayerPrefs.GetString("MissionsProgression").Split('/');
		Assert.Equal(new[] { "300", "2", "" }, new[] { saved[0], saved[2], saved[3] });
	}

	[Fact]
	public void CountsOnlyItsEventTypeInItsWorldWithinItsDuration()
	{
		MissionData eggs = Mission(1);
		MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, 5);
		MissionManager.Instance.TriggerEventMission(MissionEventType.EggMagnet, 5);
		// Only Egg events count, so 0.1 after five eggs means an amount of 50.
		Assert.Equal(0.1f, eggs.Completion, 3);

		// An event in another world is ignored, and the next Town one brings the count to 10 of
		// 50, which is 0.2.
		eggs.World = WorldType.Sewer;
		MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, 5);
		eggs.World = WorldType.Town;
		MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, 5);
		Assert.Equal(0.2f, eggs.Completion, 3);

		// The duration runs while a run goes on.
		eggs.Duration = 1.0f;
		// The run waits five seconds, more than the one-second duration, so the egg that follows
		// is ignored.
		PlayWithoutObstacles();
		float completion = eggs.Completion;
		MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, 5);
		Assert.Equal(completion, eggs.Completion);
	}

	[Fact]
	public void ADistanceWithoutSpecialItemsStopsCountingOnceOneIsUsed()
	{
		// The cast throws if mission 0 is not a distance mission.
		MissionDataDistance distance = (MissionDataDistance)Mission(0);
		distance.CanUseSpecialEgg = false;
		PlayWithoutObstacles();
		MissionManager.Instance.TriggerEventMission(MissionEventType.UseSpecialEffect, ItemEffectType.Fly);
		// The completion is read after a special item is used, and it must not grow during the two
		// seconds of running that follow.
		float completion = distance.Completion;
		Run("wait 2");

		Assert.Equal(completion, distance.Completion);
	}

	[Fact]
	public void InARowNeedsTheLastEventsWithinTheTime()
	{
		MissionData eggs = Mission(1);
		eggs.WantsToCollectInARow = true;
		eggs.Amount = 3;
		eggs.MaxTimeToDoObjective = 1.0f;

		MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, 1);
		// The two-second wait puts the first egg outside the one-second window.
		Run("wait 2");
		MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, 1);
		MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, 1);
		// Only two eggs fall within the window, so the amount of 3 is not yet reached.
		Assert.False(eggs.IsCompleted.Value);

		MissionManager.Instance.TriggerEventMission(MissionEventType.Egg, 1);
		// The last three eggs now all fall within one second.
		Assert.True(eggs.IsCompleted.Value);
	}

	[Fact]
	public void AOneRunMissionStartsAgainEachRunWhileOthersKeepTheirCount()
	{
		PlayWithoutObstacles();
		Run("key UpArrow");
		Run("wait 2");
		Assert.True(Mission(0).Completion > 0.0f);

		// What the death saves, then a new run.
		MissionManager.Instance.SaveMissions();
		Run("tap pauseButton");
		Run("tap replayButton");
		Run("wait 2");

		// After the replay the first saved count is 0, because the one-run mission begins again.
		// Mission 2 keeps its 0.2.
		Assert.StartsWith("0/", PlayerPrefs.GetString("MissionsProgression"));
		Assert.Equal(0.2f, Mission(2).Completion, 3);
		Assert.True(Mission(0).Completion < 0.05f);
	}

	[Fact]
	public void SavedProgressIsParsedCountByCount()
	{
		// Level 14: a one-run score of 7000, eggs in one run, 20 seconds of pursuit.
		PlayerPrefs.SetInt("PlayerLevel", 14);
		// The saved counts are 7000 for the score, 30 eggs and 1.5 seconds of pursuit. They are
		// written before Start so that the reload reads them.
		PlayerPrefs.SetString("MissionsProgression", "7000/30/" + 1.5f + "/");
		Start();

		Assert.True(Mission(0).IsCompleted.Value);
		Assert.Equal(0.0f, Mission(1).Completion);
		// The pursuit time is restored: 1.5 of 20 seconds is 0.075. The egg count of a single run
		// is not restored.
		Assert.Equal(1.5f / 20.0f, Mission(2).Completion, 3);
	}

	[Fact]
	public void PayingFollowsTheFlagOrderAndALevelUpResetsIt()
	{
		Run("call CurrencyManager.CheatAddCurrency");
		int hard = CurrencyManager.Instance.HardCurrencyAmount.Value;
		PlayWithoutObstacles();
		Run("tap pauseButton");

		Run("tap completeButton");
		// The first tap only sets the flag and shows a cost of 2. The total drop of 3 then comes
		// from a first cost of 1 and this one of 2.
		Assert.Equal(CompleteMissionFlagType.DoubleHardCurrency, PlayerProgressionManager.Instance.CompleteMissionFlag.Value);
		Assert.Contains("text completeCostText: 2", Run("screen"));
		Run("tap completeButton");
		Assert.Equal(hard - 3, CurrencyManager.Instance.HardCurrencyAmount.Value);

		// The third mission done, home opens the level-up.
		Run("call PlayerProgressionManager.CompleteThirdMission");
		Run("tap homeButton");
		Run("wait 3");
		Assert.Equal("Score x2", Screen()["multiplierText"]);
		Assert.Equal(CompleteMissionFlagType.HardCurrency, PlayerProgressionManager.Instance.CompleteMissionFlag.Value);
		// The level-up puts the flag back to HardCurrency, and it is saved as 1.
		Assert.Equal(1, PlayerPrefs.GetInt("CompleteMissionFlag"));
	}
}

public class LevelUpTests : ProgressionTest
{
	[Fact]
	public void TheThreeMissionsDoneLevelUpShowsTheCardsAndCollectsTheRewards()
	{
		Run("call PlayerProgressionManager.CompleteCurrentMissions");
		Run("wait 1");
		Assert.Equal("2", Screen()["playerLevelText"]);
		Assert.Equal("Score x2", Screen()["multiplierText"]);
		// The first tap moves from the multiplier card to the reward card.
		Run("tap button");
		Run("wait 1");
		Assert.Equal("300 eggs", Screen()["titleText"]);
		Run("tap button");
		Run("wait 3");

		Dictionary<string, string> screen = Screen();
		// The 300 eggs of the card are added to the 500 a fresh save starts with.
		Assert.Equal("800", screen["softCurrencyText"]);
		Assert.Equal("2", screen["playerLevelText"]);
		// There are two boxes: the gift of the first start and the one from the level-up.
		Assert.Equal("x2", screen["eggBoxCountText"]);
		Assert.Equal(GameState.Home, GameManager.Instance.State.Value);
		Assert.Equal(2, PlayerPrefs.GetInt("RewardsLevel"));
		// The mission list is now the one at index 1 of the level data, which is level 2.
		Assert.Equal(GameAssets.PlayerLevels.Levels[1].Missions, MissionManager.Instance.Missions.Value);
	}

	[Fact]
	public void TheLevelIsClampedAndTheLastLevelNeverLevelsUp()
	{
		PlayerPrefs.SetInt("PlayerLevel", 99);
		Start();
		Run("wait 1");

		// A saved level of 99 is clamped to 31, the last level. That level has no missions, no
		// multiplier card, and LevelUpPlayer does not move it.
		Assert.Equal("31", Screen()["playerLevelText"]);
		Assert.True(PlayerProgressionManager.Instance.IsMaxLevel);
		Assert.Empty(MissionManager.Instance.Missions.Value);
		Assert.False(Screen().ContainsKey("multiplierText"));
		PlayerProgressionManager.Instance.LevelUpPlayer();
		Assert.Equal(31, PlayerProgressionManager.Instance.PlayerLevel.Value);
	}

	[Fact]
	public void CollectingPaysTheOldestUnrewardedLevelThenCatchesUp()
	{
		// Level 4 done, its level-up opens at start; the rewards of level 2 are still owed.
		PlayerPrefs.SetInt("PlayerLevel", 4);
		PlayerPrefs.SetInt("RewardsLevel", 2);
		PlayerPrefs.SetString("MissionsProgression", "2000/200/10/");
		Start();
		// The saved counts complete all three missions of level 4, so the panel opens at start and
		// shows level 5.
		Assert.Equal("5", Screen()["playerLevelText"]);
		for (int card = 0; card < 3; card++)
		{
			Run("tap button");
			Run("wait 1");
		}
		Run("wait 2");

		// The rewards of the owed levels add 400 to the starting 500, and RewardsLevel catches up
		// to the player's level.
		Assert.Equal(500 + 400, CurrencyManager.Instance.SoftCurrencyAmount.Value);
		Assert.Equal(5, PlayerPrefs.GetInt("RewardsLevel"));
		Assert.False(PlayerProgressionManager.Instance.MustDisplayLevelUpPanel);
	}
}

public class DistanceUnlockTests : ProgressionTest
{
	[Fact]
	public void PastThePursuitDistanceTheRunFreezesOnThePopupUntilClosed()
	{
		// A distance of 40 makes the popup appear well within the 15-second wait.
		GameAssets.PlayerLevels.PursuitDistanceCondition.Distance = 40;
		PlayWithoutObstacles();
		WaitFor(() => Screen().ContainsKey("titleText"), 15.0f);
		Dictionary<string, string> screen = Screen();
		Assert.Equal("Pursuit unlocked!", screen["titleText"]);
		Assert.Equal("Polly will now chase you. Make her crash into the obstacles!", screen["descriptionText"]);
		// A time scale of 0 stops the run, so the player's z stays the same through the one-second
		// wait.
		Assert.Equal(0.0f, Time.timeScale);
		float z = MainPlayer.Instance.transform.position.z;
		Run("wait 1");
		Assert.Equal(z, MainPlayer.Instance.transform.position.z);

		Run("tap closeButton");
		Run("wait 1");

		Assert.Equal(1.0f, Time.timeScale);
		Assert.True(MainPlayer.Instance.transform.position.z > z);
		Assert.True(PlayerProgressionManager.Instance.IsPursuitUnlocked);
		Assert.Equal(1, PlayerPrefs.GetInt("IsPursuitUnlocked"));
	}

	[Fact]
	public void TheNearestReachedItemUnlocksWhateverTheDataOrder()
	{
		List<PlayerLevelData.UnlockItemDistanceCondition> conditions = GameAssets.PlayerLevels.ItemDistanceConditions;
		// Reverse changes the shared asset list in place, so the conditions no longer follow their
		// authored order. The check on conditions[0] fixes which entry is Magnet after the
		// reversal.
		conditions.Reverse();
		conditions.Last().Distance = 30;
		PlayWithoutObstacles();
		WaitFor(() => Screen().ContainsKey("titleText"), 15.0f);

		Assert.Equal("Magnet unlocked!", Screen()["titleText"]);
		Assert.Equal(ItemEffectType.Magnet, conditions[0].ItemEffect.TypeEffect);
		Assert.DoesNotContain("Magnet", PlayerPrefs.GetString("LockedItems"));
		Assert.Contains("DoubleScore", PlayerPrefs.GetString("LockedItems"));
	}
}

public class TutorialTests : ProgressionTest
{
	[Fact]
	public void OnAFreshSaveTheControlsTutorialsWaitForEachSwipe()
	{
		Run("tap playButton");
		string[] swipes = { "left", "right", "up", "down" };
		foreach (string swipe in swipes)
		{
			// Each prompt has up to 20 seconds to appear. While it shows, the pause button is
			// hidden, movement is off, the player cannot die and time is slowed.
			WaitFor(() => Run("screen").Contains("text text: Swipe " + swipe), 20.0f);
			Assert.False(Screen().ContainsKey("button pauseButton"));
			Assert.False(MainPlayer.Instance.Movement.enabled);
			Assert.False(PlayerProgressionManager.Instance.CanPlayerDie);
			Assert.True(Time.timeScale < 1.0f);
			Run("swipe " + swipe);
			Run("wait 1");
			Assert.True(MainPlayer.Instance.Movement.enabled);
			// Each tutorial turns the input off again after its first swipe.
			Assert.Equal(swipe == "right" || swipe == "down", MainPlayer.Instance.Input.enabled);
		}
		WaitFor(() => Screen().ContainsKey("button pauseButton"), 10.0f);

		Assert.True(PlayerProgressionManager.Instance.CanPlayerDie);
		Assert.True(MainPlayer.Instance.Input.enabled);
		Assert.Equal(1.0f, Time.timeScale);
		// The progression key records the last input tutorial once all four swipes are done.
		Assert.Contains("TutorialDataInput2", PlayerPrefs.GetString("TutorialsProgression"));
	}
}

public class EggBoxTests : ProgressionTest
{
	[Fact]
	public void APendingBoxOpensAddsItsCurrencyAndTheCountGoesDown()
	{
		// The gift of the first start, then a box as a level-up or the sewer gives.
		Run("call PlayerProgressionManager.AddEggBox");
		// The first gift and collect use up the first-start box, and the currency amounts are read
		// after it. This way only the box added by AddEggBox is measured.
		Run("tap giftButton");
		Run("tap collectButton");
		Run("wait 1");
		int soft = CurrencyManager.Instance.SoftCurrencyAmount.Value;
		int hard = CurrencyManager.Instance.HardCurrencyAmount.Value;

		Run("tap giftButton");
		Run("wait 1");
		string box_name = Screen()["eggBoxNameText"];
		Run("tap collectButton");
		Run("wait 1");

		// The box is looked up by the name shown on screen, and First throws if no table entry has
		// that name.
		EggBoxData box = GameAssets.Iap.EggBoxes.Select(chance => chance.EggBox).First(egg_box => egg_box.Name == box_name);
		// Only the currency that the box pays is compared, so the other currency is free to
		// change.
		int gained = box.Currency == CurrencyType.Soft ? CurrencyManager.Instance.SoftCurrencyAmount.Value - soft : CurrencyManager.Instance.HardCurrencyAmount.Value - hard;
		Assert.Equal(box.Count, gained);
		Assert.Equal("x0", Screen()["eggBoxCountText"]);
		Assert.False(Screen().ContainsKey("button giftButton"));
		Assert.Equal(0, PlayerPrefs.GetInt("EggBoxCount"));
	}

	[Theory]
	[InlineData(-1.0, 0)]
	[InlineData(-25.0, 1)]
	[InlineData(double.NaN, 0)]
	public void ThePeriodicGiftComesBackOnlyAfterItsInterval(double hours_ago, int boxes)
	{
		// NaN stands for a value that does not parse as a date. One hour ago gives no box and 25
		// hours ago gives one, so the interval lies between them.
		string date = double.IsNaN(hours_ago) ? "not a date" : DateTime.Now.AddHours(hours_ago).ToString("yyyy/M/d HH:mm", CultureInfo.InvariantCulture);
		PlayerPrefs.SetString("LastPeriodicGiftDate", date);
		PlayerPrefs.SetInt("MustCollectPeriodicGift", 0);
		PlayerPrefs.SetInt("EggBoxCount", 0);
		Start();

		Assert.Equal(boxes, PlayerPrefs.GetInt("EggBoxCount"));
		Assert.Equal(boxes == 1, PlayerProgressionManager.Instance.MustCollectPeriodicGift);
		DateTime saved;
		// In every case, including the unparsable one, the stored date afterwards parses in the
		// same format.
		Assert.True(DateTime.TryParseExact(PlayerPrefs.GetString("LastPeriodicGiftDate"), "yyyy/M/d HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out saved));
	}

	[Fact]
	public void BoxesAreDrawnByTheirRunningChancesUnderTheCap()
	{
		IAPData.EggBoxChance[] chances = GameAssets.Iap.EggBoxes;
		// ToDictionary throws on a duplicate box, and the increment below throws if a box not in
		// the table is drawn.
		Dictionary<EggBoxData, int> counts = chances.ToDictionary(chance => chance.EggBox, chance => 0);
		for (int i = 0; i < 2000; i++)
		{
			counts[IAPManager.Instance.GetRandomEggBox()]++;
		}
		foreach (IAPData.EggBoxChance chance in chances)
		{
			// With 2000 draws the standard deviation of a frequency is at most about 0.011, so the
			// 0.05 margin is about four and a half of them.
			Assert.InRange(counts[chance.EggBox] / 2000.0f, chance.Chance - 0.05f, chance.Chance + 0.05f);
		}

		// Capped under the first running chance, only the first box comes out.
		Assert.All(Enumerable.Range(0, 50), _ => Assert.Same(chances[0].EggBox, IAPManager.Instance.GetRandomEggBox(chances[0].Chance)));
	}
}
