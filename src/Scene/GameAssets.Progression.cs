using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player progression: 30 levels of 3 missions each with their rewards, the first-login
/// rewards, the distance unlocks, and the tutorials with their action executors and panels.
/// </summary>
public static partial class GameAssets
{
	private static RewardDataCurrency softReward;
	private static RewardDataCurrency hardReward;

	private static void BuildProgression()
	{
		softReward = SceneBuild.Asset<RewardDataCurrency>("RewardSoftCurrency");
		softReward.CurrencyData = SoftCurrency;
		hardReward = SceneBuild.Asset<RewardDataCurrency>("RewardHardCurrency");
		hardReward.CurrencyData = HardCurrency;
		RewardDataEggBox egg_box_reward = SceneBuild.Asset<RewardDataEggBox>("RewardEggBox");
		egg_box_reward.EggBox = smallEggBox;
		RewardDataUnlockSpecialItems special_items_reward = SceneBuild.Asset<RewardDataUnlockSpecialItems>("RewardUnlockSpecialItems").Set("uiSprite", SceneBuild.Art("UnlockSpecialItems"));

		PlayerLevels = SceneBuild.Asset<PlayerLevelData>("PlayerLevelDataPremium");
		for (int level = 1; level <= 30; level++)
		{
			PlayerLevelData.LevelData level_data = new PlayerLevelData.LevelData();
			level_data.Missions.Add(RunMission(level));
			level_data.Missions.Add(EggMission(level));
			level_data.Missions.Add(ActionMission(level));
			// Rewards are collected on reaching the next level. Every third one unlocks the next
			// tier of special items: level 4 for the first, as the store tells ((tier + 1) * 3 + 1).
			level_data.Rewards.Add(new PlayerLevelData.Reward { RewardData = softReward, Amount = 200 + 100 * level });
			if (level % 3 == 0)
			{
				level_data.Rewards.Add(new PlayerLevelData.Reward { RewardData = special_items_reward, Amount = 1 });
			}
			if (level % 4 == 0)
			{
				level_data.Rewards.Add(new PlayerLevelData.Reward { RewardData = egg_box_reward, Amount = 1 });
			}
			if (level % 5 == 0)
			{
				level_data.Rewards.Add(new PlayerLevelData.Reward { RewardData = hardReward, Amount = 5 });
			}
			PlayerLevels.Levels.Add(level_data);
		}

		PlayerLevels.FirstLoginRewards.Add(new PlayerLevelData.FirstLoginRewardCurrency { Currency = softReward, Amount = 500 });
		PlayerLevels.FirstLoginRewards.Add(new PlayerLevelData.FirstLoginRewardCurrency { Currency = hardReward, Amount = 5 });

		PlayerLevels.PursuitDistanceCondition = new PlayerLevelData.UnlockDistanceCondition { Distance = 500, UIUnlockTitleLocaKey = "UNLOCK_PURSUIT_TITLE", UIUnlockDescriptionLocaKey = "UNLOCK_PURSUIT_DESCRIPTION", UIUnlockSprite = SceneBuild.Art("UnlockPursuit"), AudioClip = SceneBuild.Sound("UnlockPursuit") };
		PlayerLevels.ItemDistanceConditions.Add(ItemUnlock(250, magnetEffect));
		PlayerLevels.ItemDistanceConditions.Add(ItemUnlock(750, doubleScoreEffect));
		PlayerLevels.ItemDistanceConditions.Add(ItemUnlock(1000, shieldEffect));
		PlayerLevels.ItemDistanceConditions.Add(ItemUnlock(1250, sewerEffect));
		PlayerLevels.ItemDistanceConditions.Add(ItemUnlock(1750, cloudsEffect));

		// The controls tutorials run on their tiles, placed after the start tile: each slows the
		// game down, shows its panel and waits for the swipe. Their names are the ones the saves
		// (and ResetQuickRun) use.
		PlayerLevels.Tutorials.Add(MakeTutorial("TutorialDataInput1", TutorialData.TutorialType.Controls, tiles["TutorialTileInput1"] as TutorialTile, false,
			"Inputs:off", "Distance:20", "TimeScale:0.25", "Panel:TUTORIAL_SWIPE_LEFT", "Swipe:SwipeLeft", "Inputs:off", "Close", "TimeScale:1",
			"Distance:20", "TimeScale:0.25", "Panel:TUTORIAL_SWIPE_RIGHT", "Swipe:SwipeRight", "Close", "TimeScale:1", "Inputs:on"));
		PlayerLevels.Tutorials.Add(MakeTutorial("TutorialDataInput2", TutorialData.TutorialType.Controls, tiles["TutorialTileInput2"] as TutorialTile, true,
			"Inputs:off", "Distance:18", "TimeScale:0.25", "Panel:TUTORIAL_SWIPE_UP", "Swipe:SwipeUp", "Inputs:off", "Close", "TimeScale:1",
			"Distance:20", "TimeScale:0.25", "Panel:TUTORIAL_SWIPE_DOWN", "Swipe:SwipeDown", "Close", "TimeScale:1", "Inputs:on"));
		TutorialData pursuit_tutorial = MakeTutorial("TutorialDataPursuit", TutorialData.TutorialType.Pursuit, null, true,
			"TimeScale:0.25", "Panel:TUTORIAL_PURSUIT", "Wait:0.5", "Close", "TimeScale:1");
		// The trigger is put 10 units before Polly, across the three lanes.
		pursuit_tutorial.PollyTriggerColliderSize = new Vector3(3.0f * LaneSize + 2.0f, 5.0f, 1.0f);
		PlayerLevels.Tutorials.Add(pursuit_tutorial);
		PlayerLevels.Tutorials.Add(MakeTutorial("TutorialDataSewer", TutorialData.TutorialType.Sewer, null, true,
			"Panel:TUTORIAL_SEWER", "TimeScale:0.25", "Wait:0.5", "Close", "TimeScale:1"));
		PlayerLevels.Tutorials.Add(MakeTutorial("TutorialDataClouds", TutorialData.TutorialType.Clouds, null, true,
			"Panel:TUTORIAL_CLOUDS", "TimeScale:0.25", "Wait:0.5", "Close", "TimeScale:1"));
	}

	/// <summary>
	/// Odd levels: a distance in one run (every fourth without picking items); even levels: a
	/// score in one run.
	/// </summary>
	private static MissionData RunMission(int level)
	{
		if (level % 2 == 0)
		{
			return Mission<MissionDataScore>(level, 1, MissionEventType.Score, "MISSION_SCORE", 500 * level, true);
		}
		bool no_items = level % 4 == 3;
		MissionDataDistance mission = Mission<MissionDataDistance>(level, 1, MissionEventType.Distance, no_items ? "MISSION_DISTANCE_NO_ITEM" : "MISSION_DISTANCE", 300 + 150 * (level - 1), true);
		mission.CanTakeObject = !no_items;
		mission.CanUseSpecialEgg = !no_items;
		return mission;
	}

	private static MissionData EggMission(int level)
	{
		switch (level % 3)
		{
			case 1:
				return Mission<MissionData>(level, 2, MissionEventType.Egg, "MISSION_EGG", 50 * level, false);
			case 2:
				return Mission<MissionData>(level, 2, MissionEventType.Egg, "MISSION_EGG_ONE_RUN", 20 + 10 * level, true);
			default:
				MissionData mission = Mission<MissionData>(level, 2, MissionEventType.Egg, "MISSION_EGG_IN_A_ROW", 6 + level / 3, false);
				mission.WantsToCollectInARow = true;
				mission.MaxTimeToDoObjective = 3.0f;
				return mission;
		}
	}

	/// <summary>
	/// The third mission asks for a move, a place or an item; items, pursuits and detours come
	/// once the early levels have shown the controls.
	/// </summary>
	private static MissionData ActionMission(int level)
	{
		switch (level)
		{
			case 1: return InputMission(level, MissionEventType.InputJump, "MISSION_JUMP", 5, false);
			case 2: return InputMission(level, MissionEventType.InputSlide, "MISSION_SLIDE", 5, false);
			case 3: return Mission<MissionData>(level, 3, MissionEventType.DodgeBarely, "MISSION_NEAR_MISS", 3, false);
			case 4: return InputMission(level, MissionEventType.InputRight, "MISSION_RIGHT", 10, false);
			case 5: return ItemMission(level, MissionEventType.CollectItem, "MISSION_COLLECT_ITEM", 2, ItemEffectType.Magnet);
			case 6: return InputMission(level, MissionEventType.InputJump, "MISSION_JUMP_BARELY", 3, true);
			case 7: return Mission<MissionData>(level, 3, MissionEventType.GoToSewer, "MISSION_GO_SEWER", 1, false);
			case 8: return Mission<MissionData>(level, 3, MissionEventType.StartPursuit, "MISSION_START_PURSUIT", 1, false);
			case 9: return Mission<MissionData>(level, 3, MissionEventType.SpentSoft, "MISSION_SPEND_SOFT", 1000, false);
			case 10: return Mission<MissionData>(level, 3, MissionEventType.EndPursuit, "MISSION_END_PURSUIT", 2, false);
			case 11:
				MissionData croco_mission = Mission<MissionData>(level, 3, MissionEventType.DodgeCroco, "MISSION_DODGE_CROCO", 2, false);
				croco_mission.World = WorldType.Sewer;
				return croco_mission;
			case 12: return UpgradeMission(level, 1, ItemEffectType.Magnet);
			case 13: return ItemMission(level, MissionEventType.UseSpecialEffect, "MISSION_USE_SPECIAL", 1, ItemEffectType.Fly);
			case 14: return Mission<MissionDataPursuitTime>(level, 3, MissionEventType.PursuitTime, "MISSION_PURSUIT_TIME", 20, false);
			case 15: return Mission<MissionData>(level, 3, MissionEventType.JumpOverPolly, "MISSION_JUMP_OVER_POLLY", 1, false);
			case 16: return Mission<MissionData>(level, 3, MissionEventType.GoToClouds, "MISSION_GO_CLOUDS", 1, false);
			case 17: return Mission<MissionData>(level, 3, MissionEventType.PollyHit, "MISSION_POLLY_HIT", 3, false);
			case 18: return Mission<MissionData>(level, 3, MissionEventType.UnderATunnel, "MISSION_TUNNEL", 3, false);
			case 19: return Mission<MissionData>(level, 3, MissionEventType.EggMagnet, "MISSION_EGG_MAGNET", 50, false);
			case 20: return Mission<MissionData>(level, 3, MissionEventType.BumpOnMovingObstacle, "MISSION_BUMP", 1, false);
			case 21: return ItemMission(level, MissionEventType.UseSpecialEffect, "MISSION_USE_SPECIAL", 2, ItemEffectType.Midas);
			case 22: return ItemMission(level, MissionEventType.CollectItem, "MISSION_COLLECT_ITEM", 3, ItemEffectType.Shield);
			case 23: return InputMission(level, MissionEventType.InputSlide, "MISSION_SLIDE_BARELY", 5, true);
			case 24: return Mission<MissionData>(level, 3, MissionEventType.ExitSewer, "MISSION_EXIT_SEWER", 3, false);
			case 25: return Mission<MissionData>(level, 3, MissionEventType.SpentHard, "MISSION_SPEND_HARD", 5, false);
			case 26: return Mission<MissionData>(level, 3, MissionEventType.EndPursuit, "MISSION_END_PURSUIT", 5, false);
			case 27: return ItemMission(level, MissionEventType.CollectItem, "MISSION_COLLECT_ITEM", 5, ItemEffectType.DoubleScore);
			case 28: return ItemMission(level, MissionEventType.UseSpecialEffect, "MISSION_USE_SPECIAL", 2, ItemEffectType.CancelPursuit);
			case 29: return UpgradeMission(level, 2, ItemEffectType.Fly);
			default: return Mission<MissionData>(level, 3, MissionEventType.DodgeBarely, "MISSION_NEAR_MISS_ONE_RUN", 20, true);
		}
	}

	/// <summary>
	/// Each level has its own mission assets, as they keep their progress at run time.
	/// </summary>
	private static T Mission<T>(int level, int slot, MissionEventType type, string key, float amount, bool in_one_run) where T : MissionData
	{
		T mission = SceneBuild.Asset<T>(string.Format(CultureInfo.InvariantCulture, "Level{0}Mission{1}", level, slot));
		mission.World = WorldType.All;
		mission.Type = type;
		mission.DescriptionKey = key;
		mission.Amount = amount;
		mission.InOneRun = in_one_run;
		return mission;
	}

	private static MissionData InputMission(int level, MissionEventType type, string key, float amount, bool dodging_barely)
	{
		MissionDataInput mission = Mission<MissionDataInput>(level, 3, type, key, amount, false);
		mission.IsDodgingBarely = dodging_barely;
		return mission;
	}

	private static MissionData ItemMission(int level, MissionEventType type, string key, float amount, ItemEffectType effect_type)
	{
		MissionDataItem mission = Mission<MissionDataItem>(level, 3, type, key, amount, false);
		mission.EffectType = effect_type;
		return mission;
	}

	private static MissionData UpgradeMission(int level, float item_level, ItemEffectType effect_type)
	{
		MissionDataItemUpgrade mission = Mission<MissionDataItemUpgrade>(level, 3, MissionEventType.ItemLevelUp, "MISSION_UPGRADE_ITEM", item_level, false);
		mission.EffectType = effect_type;
		return mission;
	}

	private static PlayerLevelData.UnlockItemDistanceCondition ItemUnlock(int distance, ItemEffect effect)
	{
		string type = effect.TypeEffect.ToString().ToUpperInvariant();
		return new PlayerLevelData.UnlockItemDistanceCondition { Distance = distance, ItemEffect = effect, UIUnlockTitleLocaKey = "UNLOCK_" + type + "_TITLE", UIUnlockDescriptionLocaKey = "UNLOCK_" + type + "_DESCRIPTION", UIUnlockSprite = SceneBuild.Art("Unlock" + type), AudioClip = SceneBuild.Sound("Unlock" + type) };
	}

	/// <summary>
	/// A tutorial and its executor prefab, whose children run in order. Steps are Name:value:
	/// Distance (wait for metres run), TimeScale (lerp to it), Panel (open a panel with that
	/// text), Swipe (wait for that action), Close, Inputs (on/off), Wait (scaled seconds).
	/// </summary>
	private static TutorialData MakeTutorial(string name, TutorialData.TutorialType type, TutorialTile tile, bool can_display_hud_when_finished, params string[] steps)
	{
		TutorialActionExecutor executor = Prefab<TutorialActionExecutor>(name + "Executor");
		for (int i = 0; i < steps.Length; i++)
		{
			string[] step = steps[i].Split(':');
			GameObject action = executor.gameObject.Child(string.Format(CultureInfo.InvariantCulture, "{0:00}_{1}", i, step[0]));
			float value = 0.0f;
			float.TryParse(step.Length > 1 ? step[1] : "", NumberStyles.Float, CultureInfo.InvariantCulture, out value);
			switch (step[0])
			{
				case "Distance": action.AddComponent<TutorialAction_WaitDistance>().Set("distance", value); break;
				case "TimeScale": action.AddComponent<TutorialAction_SetTimeScale>().Set("timeScale", value).Set("transitionSpeed", 4.0f); break;
				case "Panel": action.AddComponent<TutorialAction_DisplayPanel>().Set("panelPrefab", TutorialPanel(step[1])); break;
				case "Swipe": action.AddComponent<TutorialAction_WaitPlayerAction>().Set("playerAction", System.Enum.Parse(typeof(TutorialAction_WaitPlayerAction.PlayerActionType), step[1])); break;
				case "Close": action.AddComponent<TutorialAction_ClosePanel>(); break;
				case "Inputs": action.AddComponent<TutorialAction_ToggleInputs>().Set("enableInputs", step[1] == "on"); break;
				case "Wait": action.AddComponent<TutorialAction_WaitTime>().Set("waitTime", value); break;
			}
		}

		TutorialData tutorial = SceneBuild.Asset<TutorialData>(name);
		tutorial.TutorialActionExecutorPrefab = executor;
		tutorial.TilePrefab = tile;
		tutorial.Type = type;
		tutorial.MustPreload = type == TutorialData.TutorialType.Controls;
		tutorial.CanDisplayHUDWhenFinished = can_display_hud_when_finished;
		return tutorial;
	}

	/// <summary>
	/// A modal panel (it carries a CanvasRenderer) whose text shows the localised key.
	/// </summary>
	private static UITutorialPanel TutorialPanel(string key)
	{
		GameObject panel = SceneBuild.Prefab("TutorialPanel_" + key);
		panel.AddComponent<CanvasRenderer>();
		GameObject text = panel.Child("text");
		text.AddComponent<Text>();
		text.AddComponent<LocalizedText>().Key = key;
		return panel.AddComponent<UITutorialPanel>();
	}
}
