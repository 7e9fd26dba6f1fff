/*
 * Keeps the player's persistent progress: item unlocks and levels, finished tutorials, player and
 * rewards level, high score, egg boxes, the pursuit unlock and how the next mission completion is
 * paid. Awake only sets defaults. Start then loads every value through SaveManager, using
 * UnserializeString for the JSON-backed lists, which builds and stores defaults when nothing can
 * be read. Gameplay calls such as TryUnlockItems, CompleteMission, LevelUpPlayer and the
 * game-state subscription change these values and write each change back at once. Level
 * configuration always comes from GetPlayerLevelData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;
using UniRx;
using System.Globalization;

/// <summary>
/// Component managing the player's progression and persistency
/// </summary>
public class PlayerProgressionManager : SynoNix.Singleton<PlayerProgressionManager>
{
    #region Datas
    
    #region Items
    /// <summary>
    /// One entry per item, kept in a list indexed by the integer value of ItemEffectType, so list
    /// order must match the enum order.
    /// </summary>
    [Serializable]
    public class ItemProgression
    {
        public int ItemLevel;
        public int MaxAvailableLevel;
        public bool IsLocked = true;
    }
    #endregion

    #region Tutorial
    [Serializable]
    public class TutorialProgression
    {
        public string TutorialAssetName;
    }
    #endregion

    #region Locked Items
    [Serializable]
    public class LockedItem
    {
        public string ItemEffectType;
    }
    #endregion

    #region ISavedProgression
    /// <summary>
    /// Initialize fills in default content whenever UnserializeString finds no usable saved JSON,
    /// or when a debug reset rebuilds a wrapper.
    /// </summary>
    public interface ISavedProgression
    {
        void Initialize(PlayerLevelData player_level_data);
    }

    [Serializable]
    public class ItemsProgressionWrapper : ISavedProgression
    {
        public List<ItemProgression> Items = new List<ItemProgression>();

        /// <summary>
        /// Appends nine locked entries at level 0. Indices 0 to 3 start with a cap of 0 and the
        /// rest with a cap of 10, so index 2 gets cap 0 and index 6 gets cap 10. Calling it on a
        /// non-empty list would append nine more.
        /// </summary>
        public void Initialize(PlayerLevelData player_level_data)
        {
            for (int i = 0; i < 9; ++i)
            {
                bool is_basic_item = i < 4;

                Items.Add(new ItemProgression()
                {
                    IsLocked = true,
                    MaxAvailableLevel = is_basic_item ? 0 : 10,
                    ItemLevel = 0
                });
            }
        }
    }

    [Serializable]
    public class TutorialsProgressionWrapper : ISavedProgression
    {
        public List<TutorialProgression> Tutorials = new List<TutorialProgression>();

        /// <summary>
        /// Leaves the list empty, so with no saved data no tutorial counts as done, and
        /// LoadTutorials activates all configured ones.
        /// </summary>
        public void Initialize(PlayerLevelData player_level_data)
        {

        }
    }

    [Serializable]
    public class LockedtemsWrapper : ISavedProgression
    {
        public List<LockedItem> LockedItems = new List<LockedItem>();

        /// <summary>
        /// Adds one locked entry for each item distance condition, storing the effect type as its
        /// string name. CanInstantiateItem and TryUnlockItems compare against that string, so
        /// renaming an enum value breaks the match with existing saves.
        /// </summary>
        public void Initialize(PlayerLevelData player_level_data)
        {
            foreach (PlayerLevelData.UnlockItemDistanceCondition item_unlock in player_level_data.ItemDistanceConditions)
                LockedItems.Add(new LockedItem() { ItemEffectType = item_unlock.ItemEffect.TypeEffect.ToString() });
        }
    }
    #endregion
    #endregion


    #region Setup
    [SerializeField]
    private PlayerLevelData playerLevelData;

    [SerializeField]
    private PlayerLevelData playerLevelDataPremium;

    #region PeriodicGiftInfos
    /// <summary>
    /// SecondsInterval is the minimum time between two periodic gifts. EggBoxMaxRandomValue is
    /// passed to the random egg box pick.
    /// </summary>
    [Serializable]
    private struct PeriodicGiftInfos
    {
        public int SecondsInterval;
        public float EggBoxMaxRandomValue;
    }

    [SerializeField]
    private PeriodicGiftInfos periodicGiftInfos;
    #endregion

    /// <summary>
    /// Used for both writing and parsing LastPeriodicGiftDate with the invariant culture. It keeps
    /// only minutes, so the gift delay is measured from the stored minute. If the format changes,
    /// dates already saved fail to parse, and HandlePeriodicGift treats that as a reset of the
    /// delay.
    /// </summary>
    const string date_format = "yyyy/M/d HH:mm";

    #region SetupDebug

    /// <summary>
    /// The 1 to 31 range matches the clamp in SetPlayerLevel.
    /// </summary>
    [Header("DEBUG")]
    [SerializeField]
    [Range(1, 31)]
    private int __levelReset = 1;

    [SerializeField]
    private int __highScoreResetValue = 100;
    #endregion
    #endregion

    private ItemsProgressionWrapper itemsProgression = new ItemsProgressionWrapper();
    private TutorialsProgressionWrapper tutorialsProgression = new TutorialsProgressionWrapper();
    private LockedtemsWrapper lockedItems = new LockedtemsWrapper();
    private IntReactiveProperty playerLevel;
    private int rewardsLevel;
    private IntReactiveProperty highScore = new IntReactiveProperty(0);
    private bool isPursuitUnlocked;
    private List<TutorialData> activeTutorials = new List<TutorialData>();
    /// <summary>
    /// Decides how the next CompleteMission is paid. DoCompleteMission moves it to the next enum
    /// value, and LevelUpPlayer sets it back to the default.
    /// </summary>
    private ReactiveProperty<CompleteMissionFlagType> nextMissionCompleteFlag;

    #region Accessors
    public IntReactiveProperty EggBoxCount { get; private set; }
    public bool IsFirstRun { get; private set; }
    public IReadOnlyReactiveProperty<int> PlayerLevel { get { return playerLevel; } }
    public IReadOnlyReactiveProperty<int> HighScore { get { return highScore; } }
    public PlayerLevelData.LevelData CurrentLevelData { get { return GetLevelData(playerLevel.Value - 1); } }
    /// <summary>
    /// True while some level's rewards have not been collected. For example, rewardsLevel 3 with
    /// player level 5 is true until CollectLevelUpRewards runs.
    /// </summary>
    public bool MustDisplayLevelUpPanel { get { return rewardsLevel < PlayerLevel.Value; } }
    public IEnumerable<TutorialData> ActiveTutorials { get { return activeTutorials; } }
    /// <summary>
    /// The cheat flag allows pursuit without changing or saving the real unlock state.
    /// </summary>
    public bool IsPursuitUnlocked { get { return CheatManager.Instance.Data.UnlockPursuit || isPursuitUnlocked; } }
	public int ReviveCount { get; private set; }
    public IReadOnlyReactiveProperty<CompleteMissionFlagType> CompleteMissionFlag { get { return nextMissionCompleteFlag; } }
    public bool MustCollectPeriodicGift { get; private set; }

	public bool CanDisplayHUD { get { return !IsControlsTutorialActive; } }
    public bool CanPlayerDie { get { return !IsControlsTutorialActive; } }
    /// <summary>
    /// The player is past the last configured level. With 30 configured levels, this is true only
    /// at level 31, the highest value SetPlayerLevel allows.
    /// </summary>
    public bool IsMaxLevel { get { return playerLevel.Value - 1 == GetPlayerLevelData().Levels.Count; } }
    #endregion

    #region Life management
    /// <summary>
    /// Creates the reactive properties with defaults so that other components can read them before
    /// Start has loaded the saved values.
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        playerLevel = new IntReactiveProperty(1);
        rewardsLevel = 1;
        EggBoxCount = new IntReactiveProperty(0);
        isPursuitUnlocked = false;
        nextMissionCompleteFlag = new ReactiveProperty<CompleteMissionFlagType>(GetDefaultCompleteMissionFlag());
    }

    /// <summary>
    /// The load order matters here. The player level must be set before RewardsLevel is clamped to
    /// it. The tutorial progression must be loaded before LoadTutorials. EggBoxCount must be loaded
    /// before HandlePeriodicGift adds to it.
    /// </summary>
    protected void Start()
    {
        IsFirstRun = SaveManager.Instance.GetBool("IsFirstRun", true);

        // The flag is written before collecting, so the first-login currencies are granted once
        // per save.
        if(!SaveManager.Instance.GetBool("GotFirstLoginRewards", false))
        {
            SaveManager.Instance.SetBool("GotFirstLoginRewards", true);

            foreach (PlayerLevelData.FirstLoginRewardCurrency firstLoginReward in GetPlayerLevelData().FirstLoginRewards)
                firstLoginReward.Currency.Collect(firstLoginReward.Amount);
        }

        // Items
        itemsProgression = UnserializeString<ItemsProgressionWrapper>("ItemsProgression");

        // HighScore
        highScore.Value = SaveManager.Instance.GetInt("HighScore");

        // Tutorials
        tutorialsProgression = UnserializeString<TutorialsProgressionWrapper>("TutorialsProgression");

        // PlayerLevel        
        playerLevel = new IntReactiveProperty(1);
        // Clamps the level and assigns that level's missions. The RewardsLevel clamp below reads
        // this loaded level, so a saved 7 with player level 5 becomes 5.
        SetPlayerLevel(SaveManager.Instance.GetInt("PlayerLevel"));

        // Missions        
        MissionManager.Instance.LoadMissions();

        // Rewards
        rewardsLevel = Mathf.Clamp(SaveManager.Instance.GetInt("RewardsLevel"), 1, PlayerLevel.Value);

        // Egg box.
        EggBoxCount.Value = SaveManager.Instance.GetInt("EggBoxCount");

        // Locked items
        lockedItems = UnserializeString<LockedtemsWrapper>("LockedItems");

        // Unlocked pursuit
        isPursuitUnlocked = SaveManager.Instance.GetBool("IsPursuitUnlocked", false);

        // Gives end-of-run handling (first run flag, currency, high score) through
        // OnGameManagerStateUpdated.
        GameManager.Instance.State.Subscribe(OnGameManagerStateUpdated);

        LoadTutorials();

        nextMissionCompleteFlag.Value = (CompleteMissionFlagType)SaveManager.Instance.GetInt("CompleteMissionFlag");

        // A saved Ad flag is never kept across sessions. It falls back to paying with hard
        // currency.
        if (nextMissionCompleteFlag.Value == CompleteMissionFlagType.Ad)
            nextMissionCompleteFlag.Value = CompleteMissionFlagType.HardCurrency;

        // Runs after EggBoxCount is loaded, so a granted gift adds to the saved count rather than
        // to the default.
        HandlePeriodicGift();
    }

    /// <summary>
    /// Checks run in a fixed order: the cheat allows everything, then any item still in the
    /// distance-locked list is refused, then SewerAccess is allowed, and finally the item's
    /// IsLocked flag decides.
    /// </summary>
    public bool CanInstantiateItem(ItemEffectType item_effect_type)
    {
        // Cheat bypass
        if (CheatManager.Instance.Data.UnlockItems)
            return true;

        foreach (LockedItem locked_item in lockedItems.LockedItems)
        {
            if (locked_item.ItemEffectType == item_effect_type.ToString())
                return false;
        }

        // Returning here keeps SewerAccess from ever reading its itemsProgression entry.
        if (item_effect_type == ItemEffectType.SewerAccess)
            return true;

        if (itemsProgression.Items[(int)item_effect_type].IsLocked)
            return false;

        return true;
    }

    /// <summary>
    /// Takes a zero-based index, so level N uses index N - 1. Index 30, which is level 31, gives an
    /// empty LevelData instead of indexing Levels.
    /// </summary>
    public PlayerLevelData.LevelData GetLevelData(int level)
    {
        return level == 30 ? emptyLevelData : GetPlayerLevelData().Levels[level];
    }

    public ItemProgression GetItemProgression(ItemEffectType item_type)
    {
        ItemProgression progression = itemsProgression.Items[(int)item_type];
        return progression;
    }

    /// <summary>
    /// Records the tutorial by asset name, which LoadTutorials matches on the next start, takes it
    /// out of the active list and saves the whole list on every call.
    /// </summary>
    public void CompleteTutorial(TutorialData tutorial_data)
    {
        tutorialsProgression.Tutorials.Add(new TutorialProgression
        {
            TutorialAssetName = tutorial_data.name
        });

        activeTutorials.Remove(tutorial_data);
        SaveTutorialsProgression();
    }

    /// <summary>
    /// Unlocks at most one thing per call and returns the condition that was met, or null. When
    /// pursuit becomes unlocked, the call returns that condition without checking items, so items
    /// can unlock on a later call.
    /// </summary>
    public PlayerLevelData.UnlockDistanceCondition TryUnlockItems()
    {
        if (!isPursuitUnlocked)
        {
            isPursuitUnlocked = ScoreManager.Instance.Distance.Value > GetPlayerLevelData().PursuitDistanceCondition.Distance;

            if (isPursuitUnlocked)
            {
                SaveManager.Instance.SetBool("IsPursuitUnlocked", IsPursuitUnlocked);
                Analytics.CustomEvent("UnlockedPursuit");

                return GetPlayerLevelData().PursuitDistanceCondition;
            }
        }

        if (lockedItems.LockedItems.Count == 0 || GetPlayerLevelData().ItemDistanceConditions.Count == 0)
            return null;

        // Sorts the configured list in place by ascending distance, which the break below relies
        // on. With conditions at 500, 1000 and 2000 and a distance of 1200, only 500 and 1000 are
        // checked.
        GetPlayerLevelData().ItemDistanceConditions.Sort((left, right) => { return left.Distance.CompareTo(right.Distance); });
        foreach (PlayerLevelData.UnlockItemDistanceCondition item_unlock in GetPlayerLevelData().ItemDistanceConditions)
        {
            if (item_unlock.Distance > ScoreManager.Instance.Distance.Value)
                break;

            for(int i = 0; i < lockedItems.LockedItems.Count; ++i)
            {
                LockedItem locked_item = lockedItems.LockedItems[i];
                if(locked_item.ItemEffectType == item_unlock.ItemEffect.TypeEffect.ToString())
                {
                    // Removing and returning right away keeps it to one item per call, and the
                    // saved list stays in step with memory.
                    lockedItems.LockedItems.RemoveAt(i);
                    Analytics.CustomEvent("UnlockedItem", new Dictionary<string, object>() { { "Distance", ScoreManager.Instance.Distance.Value }, { "Item", locked_item.ItemEffectType } });

                    SaveProgression<LockedtemsWrapper>("LockedItems", lockedItems);

                    return item_unlock;
                }
            }
        }

        return null;
    }

    #region Debug
    [BitStrap.Button]
    public void ResetQuickRun()
    {
        // Wipes every PlayerPrefs key, clears the first run flag and seeds a tutorial progression
        // so that the listed tutorials count as completed.
        PlayerPrefs.DeleteAll();

        IsFirstRun = false;
        PlayerPrefs.SetInt("IsFirstRun", 0);

        // The JSON has the same shape as TutorialsProgressionWrapper, so UnserializeString reads
        // it on the next start and LoadTutorials skips those tutorials.
        PlayerPrefs.SetString("TutorialsProgression", "{\"Tutorials\":[{\"TutorialAssetName\":\"TutorialDataInput1\"},{\"TutorialAssetName\":\"TutorialDataInput2\"}]}");
    }

    [BitStrap.Button]
    public void ResetPlayerLevel()
    {
        if (Debug.isDebugBuild)
        {
            SaveManager.Instance.SetInt("PlayerLevel", __levelReset);
            SaveManager.Instance.SetInt("RewardsLevel", __levelReset);
            // Both saved levels are set to the same value, so no level-up panel is pending after
            // the reset.
            SetPlayerLevel(__levelReset);
            MissionManager.Instance.ResetMissions();
        }
    }

    [BitStrap.Button]
    public void ResetItemProgression()
    {
        if (Debug.isDebugBuild)
        {
            itemsProgression = new ItemsProgressionWrapper();
            itemsProgression.Initialize(GetPlayerLevelData());

            SaveItemsProgression();
        }
    }

    [BitStrap.Button]
    public void UnlockItems()
    {
        if (Debug.isDebugBuild)
        {
            // Rebuilds the default nine entries, then unlocks every one at level 0 with a cap of
            // 4.
            itemsProgression = new ItemsProgressionWrapper();
            itemsProgression.Initialize(GetPlayerLevelData());

            foreach (ItemProgression progression in itemsProgression.Items)
            {
                progression.IsLocked = false;
                progression.ItemLevel = 0;
                progression.MaxAvailableLevel = 4;
            }

            SaveItemsProgression();
        }
    }

    [BitStrap.Button]
    public void UnlockPursuit()
    {
        PlayerPrefs.SetInt("IsPursuitUnlocked", 1);
    }

    [BitStrap.Button]
    public void ResetTutorialProgression()
    {
        if (Debug.isDebugBuild)
        {
            tutorialsProgression = new TutorialsProgressionWrapper();
            tutorialsProgression.Initialize(GetPlayerLevelData());

            SaveTutorialsProgression();
        }
    }

    [BitStrap.Button]
    public void ResetHighScore()
    {
        if (Debug.isDebugBuild)
        {
            highScore.Value = __highScoreResetValue;
            SaveManager.Instance.SetInt("HighScore", HighScore.Value);
        }
    }

    [BitStrap.Button]
    public void AddEggBox()
    {
        EggBoxCount.Value += 1;
        SaveEggProgression();
    }

    [BitStrap.Button]
    public void CompleteFirstMission()
    {
        // Indexes the current mission sequence by position, which needs at least one mission (two
        // or three for the next buttons).
        if (Debug.isDebugBuild)
            MissionManager.Instance.Missions.Value.ToArray()[0].Complete(true);
    }

    [BitStrap.Button]
    public void CompleteSecondMission()
    {
        if (Debug.isDebugBuild)
            MissionManager.Instance.Missions.Value.ToArray()[1].Complete(true);
    }

    [BitStrap.Button]
    public void CompleteThirdMission()
    {
        if (Debug.isDebugBuild)
            MissionManager.Instance.Missions.Value.ToArray()[2].Complete(true);
    }

    [BitStrap.Button]
    public void CompleteCurrentMissions()
    {
        if (Debug.isDebugBuild)
        {
            foreach (MissionData mission_data in MissionManager.Instance.Missions.Value)
                mission_data.Complete(false);

            MissionManager.Instance.SaveMissions();
        }
    }

    [BitStrap.Button]
    public void ResetPeriodicGiftDate()
    {
        // Stores a long-past date, so the next HandlePeriodicGift sees more than the interval
        // elapsed and grants a gift.
        if (Debug.isDebugBuild)
            PlayerPrefs.SetString("LastPeriodicGiftDate", new DateTime(1981, 11, 10, 21, 0, 0).ToString(date_format, CultureInfo.InvariantCulture));
    }

    [BitStrap.Button]
    public void RemoveFirstRun()
    {
        IsFirstRun = false;
        PlayerPrefs.SetInt("IsFirstRun", 0);
    }

    [BitStrap.Button]
    public void CompleteTutorials()
    {
        if (Debug.isDebugBuild)
        {
            foreach (TutorialData tutorial_data in GetPlayerLevelData().Tutorials)
                CompleteTutorial(tutorial_data);
        }
    }
    #endregion

    #endregion

    #region Persistency
    public void SaveProgression()
    {
        SaveItemsProgression();
        SaveEggProgression();
    }

    public void SaveEggProgression()
    {
        SaveManager.Instance.SetInt("EggBoxCount", EggBoxCount.Value);
    }

    /// <summary>
    /// Also writes EggBoxCount, the same key that SaveEggProgression writes.
    /// </summary>
    public void SaveItemsProgression()
    {
        SaveProgression<ItemsProgressionWrapper>("ItemsProgression", itemsProgression);
        SaveManager.Instance.SetInt("EggBoxCount", EggBoxCount.Value);
    }

    public void SaveTutorialsProgression()
    {
        SaveProgression<TutorialsProgressionWrapper>("TutorialsProgression", tutorialsProgression);
    }
    #endregion

    #region PlayerLevel
    /// <summary>
    /// With 30 configured levels, level 30 still moves up to 31, and the check stops only at 31.
    /// The payment flag is reset and saved before the new level's missions are set.
    /// </summary>
    public void LevelUpPlayer()
    {
        if (playerLevel.Value > GetPlayerLevelData().Levels.Count)
        {
            Debug.Log("Level Max reach");
            return;
        }

        nextMissionCompleteFlag.Value = GetDefaultCompleteMissionFlag();
        SaveMissionCompleteFlag();

        SetPlayerLevel(playerLevel.Value + 1);
        MissionManager.Instance.ResetMissions();
    }

    /// <summary>
    /// Adds one egg box and collects only the rewards of level rewardsLevel, then jumps
    /// rewardsLevel to the current level. With rewardsLevel 3 and player level 5, only level 3's
    /// rewards are granted, and rewardsLevel becomes 5.
    /// </summary>
    public void CollectLevelUpRewards()
    {
        ++EggBoxCount.Value;
        SaveEggProgression();

        PlayerLevelData.LevelData levelData = GetLevelData(rewardsLevel - 1);

        foreach (PlayerLevelData.Reward reward in levelData.Rewards)
            reward.RewardData.Collect(reward.Amount);

        rewardsLevel = PlayerLevel.Value;
        SaveManager.Instance.SetInt("RewardsLevel", PlayerLevel.Value);
    }

    /// <summary>
    /// Unlocks indices 0 to 3, the entries that Initialize created with a cap of 0, and raises
    /// their cap by one each call, so a fresh save goes from 0 to 1.
    /// </summary>
    public void UnlockSpecialItems()
    {
        int type_count = 4;
        for (int i = 0; i < type_count; ++i)
        {
            ItemProgression progression = itemsProgression.Items[i];
            progression.IsLocked = false;
            ++progression.MaxAvailableLevel;
        }

        SaveItemsProgression();
    }

    /// <summary>
    /// Outside the Ad flag, the hard currency cost equals the player level, so level 5 costs 5, or
    /// 10 under DoubleHardCurrency.
    /// </summary>
    public void CompleteMission(MissionData mission_data, Action on_mission_completed_action)
    {
        // Under the Ad flag the mission completes only through the ad callback. If the ad never
        // calls back, nothing is completed or charged.
        if(nextMissionCompleteFlag.Value == CompleteMissionFlagType.Ad)
        {
            AdManager.Instance.DisplayAd(() => DoCompleteMission(mission_data, on_mission_completed_action), null);
        }
        else
        {
            int cost = playerLevel.Value;
            if (nextMissionCompleteFlag.Value == CompleteMissionFlagType.DoubleHardCurrency)
                cost *= 2;

            CurrencyManager.Instance.ConsumeHardMoney(cost);

            DoCompleteMission(mission_data, on_mission_completed_action);
        }
    }

    /// <summary>
    /// Consumes the gift that HandlePeriodicGift granted: it stamps the current time as the last
    /// gift date, clears the pending flag and removes the egg box that was added for it.
    /// </summary>
    public EggBoxData GetPeriodicGiftEggBox()
    {
        EggBoxData egg_data = IAPManager.Instance.GetRandomEggBox(periodicGiftInfos.EggBoxMaxRandomValue);

        SaveLastPeriodicGiftDate();

        MustCollectPeriodicGift = false;
        SaveManager.Instance.SetBool("MustCollectPeriodicGift", false);

        EggBoxCount.Value -= 1;
        SaveEggProgression();

        return egg_data;
    }

    #endregion

    #region Helpers
    CompleteMissionFlagType GetDefaultCompleteMissionFlag()
    {
        return CompleteMissionFlagType.HardCurrency;
    }

    /// <summary>
    /// While any active tutorial is of the Controls type, CanDisplayHUD and CanPlayerDie are false.
    /// </summary>
    bool IsControlsTutorialActive
    {
        get
        {
            return activeTutorials.Find(tutorial_data => tutorial_data.Type == TutorialData.TutorialType.Controls) != null;
        }
    }

    /// <summary>
    /// Incrementing the enum moves the flag to the next numeric value, and the saved int lets Start
    /// restore it. The flag is changed and saved before the mission completes.
    /// </summary>
    void DoCompleteMission(MissionData mission_data, Action on_mission_completed_action)
    {
        ++nextMissionCompleteFlag.Value;
        SaveMissionCompleteFlag();

        mission_data.Complete(true);

        if (on_mission_completed_action != null)
            on_mission_completed_action();
    }

    void SaveMissionCompleteFlag()
    {
        SaveManager.Instance.SetInt("CompleteMissionFlag", (int)nextMissionCompleteFlag.Value);
    }
    #endregion

    #region Tutorials
    /// <summary>
    /// Activates each configured tutorial whose asset name is not in the saved progression. If
    /// Initialize returns false, the tutorial is completed straight away, which removes it from the
    /// active list and saves it.
    /// </summary>
    void LoadTutorials()
    {
        foreach (TutorialData tutorial_data in GetPlayerLevelData().Tutorials)
        {
            TutorialProgression progression = tutorialsProgression.Tutorials.Find(p => p.TutorialAssetName == tutorial_data.name);
            if (progression == null)
            {
                activeTutorials.Add(tutorial_data);
                if (!tutorial_data.Initialize())
                    CompleteTutorial(tutorial_data);
            }
        }
    }
    #endregion

    #region Serialization / Unserialization 
    /// <summary>
    /// A missing string, or JSON that gives no object, falls back to new T() and Initialize, and
    /// that default is written back at once, so the next start reads it instead of rebuilding.
    /// </summary>
    T UnserializeString<T>(string key) where T : class, ISavedProgression, new()
    {
        string raw_string = SaveManager.Instance.GetString(key);

        T progression = null;
        if (raw_string != null)
            progression = JsonUtility.FromJson<T>(raw_string);

        if (progression == null)
        {
            progression = new T();
            progression.Initialize(GetPlayerLevelData());

            raw_string = JsonUtility.ToJson(progression);
            SaveManager.Instance.SetString(key, raw_string);
        }

        return progression;
    }

    void SaveProgression<_T_>(string key, _T_ data) where _T_ : class, ISavedProgression, new()
    {
        string raw_string = JsonUtility.ToJson(data);
        SaveManager.Instance.SetString(key, raw_string);
    }

    #region PlayerLvelSetup
    /// <summary>
    /// Clamps to 1 to 31 and saves the result. The missions from the matching Levels entry are
    /// re-initialized and handed to MissionManager.
    /// </summary>
    void SetPlayerLevel(int level)
    {
        playerLevel.Value = Mathf.Clamp(level, 1, 31);
        SaveManager.Instance.SetInt("PlayerLevel", PlayerLevel.Value);

        List<MissionData> missions = new List<MissionData>();

        // Level 31 has no Levels entry, so MissionManager receives an empty mission list.
        if (playerLevel.Value < 31)
        {
            foreach (MissionData mission_data in GetPlayerLevelData().Levels[PlayerLevel.Value - 1].Missions)
            {
                missions.Add(mission_data);
                mission_data.Initialize(string.Empty);
            }
        }

        MissionManager.Instance.SetMissions(missions);
    }
    #endregion
    #endregion

    #region Events

    /// <summary>
    /// A revive only counts and reports. On death the first run ends, the revive count resets,
    /// missions are saved, the run's egg count is added as soft currency and a higher score
    /// replaces and saves the high score.
    /// </summary>
    void OnGameManagerStateUpdated(GameState state)
    {
		if (state == GameState.Reviving)
        {
			ReviveCount++;
		
			Analytics.CustomEvent("Revived", new Dictionary<string, object>(){{ "RevivceCount", ReviveCount }});
		}
    	else if (state == GameState.Dead)
        {
            if(IsFirstRun)
            {
                IsFirstRun = false;
                SaveManager.Instance.SetBool("IsFirstRun", false);
            }

			ReviveCount = 0;

			MissionManager.Instance.SaveMissions();

			CurrencyManager.Instance.AddCurrency(CurrencyType.Soft, ScoreManager.Instance.EggCount.Value);

            // High score
            if (ScoreManager.Instance.CurrentScore.Value > HighScore.Value)
            {
                highScore.Value = ScoreManager.Instance.CurrentScore.Value;
                SaveManager.Instance.SetInt("HighScore", HighScore.Value);
            }

            Analytics.CustomEvent("EndGame", new Dictionary<string, object>() { { "SoftCurrency", ScoreManager.Instance.EggCount.Value }, { "Score", ScoreManager.Instance.CurrentScore.Value }, { "Distance", ScoreManager.Instance.Distance.Value } });
        }
    }
    
    /// <summary>
    /// Grants at most one pending gift: if one is already waiting nothing is added. With no stored
    /// date a gift is granted at once. Otherwise the time since the stored date must reach
    /// SecondsInterval.
    /// </summary>
    void HandlePeriodicGift()
    {
        MustCollectPeriodicGift = SaveManager.Instance.GetBool("MustCollectPeriodicGift", false);

        bool add_periodic_gift = !MustCollectPeriodicGift;

        // With SecondsInterval 3600 and a last gift 30 minutes ago, 1800 < 3600, so no gift is
        // granted.
        if (!MustCollectPeriodicGift && SaveManager.Instance.HasKey("LastPeriodicGiftDate"))
        {
            string last_periodic_gift_date = SaveManager.Instance.GetString("LastPeriodicGiftDate");

            Debug.LogFormat("PlayerProgressionManager - HandlePeriodicGift - LastPeriodicGiftDate : {0}", last_periodic_gift_date);
            DateTime last_gift_date_time;
            if (DateTime.TryParseExact(last_periodic_gift_date, date_format, CultureInfo.InvariantCulture, DateTimeStyles.None, out last_gift_date_time))
            {
                TimeSpan time_since_last_gift = DateTime.Now - last_gift_date_time;
                Debug.LogFormat("PlayerProgressionManager - HandlePeriodicGift - DeltaTotalSeconds : {0}", time_since_last_gift.TotalSeconds);
                if (time_since_last_gift.TotalSeconds < periodicGiftInfos.SecondsInterval)
                    add_periodic_gift = false;
            }
            else
            {
                // If we can't parse the Date, log it, skip the gift and save a new LastPeriodicGiftDate to reset the delay
                Debug.LogWarning("PlayerProgressionManager.HandlePeriodicGift has a key, but can't be parsed...");
                add_periodic_gift = false;
                SaveLastPeriodicGiftDate();
            }
        }
        else
            Debug.Log("PlayerProgressionManager - HandlePeriodicGift - MustCollectPeriodicGift : true");

        if (add_periodic_gift)
        {
            Debug.Log("PlayerProgressionManager - HandlePeriodicGift - AddPeriodicGift");
            SaveManager.Instance.SetBool("MustCollectPeriodicGift", true);
            MustCollectPeriodicGift = true;

            EggBoxCount.Value += 1;

            SaveEggProgression();
        }
    }

    void SaveLastPeriodicGiftDate()
    {
        SaveManager.Instance.SetString("LastPeriodicGiftDate", DateTime.Now.ToString(date_format, CultureInfo.InvariantCulture));
    }

    #endregion

    /// <summary>
    /// Returned by GetLevelData for index 30 so that CurrentLevelData still has a value at level
    /// 31.
    /// </summary>
    PlayerLevelData.LevelData emptyLevelData = new PlayerLevelData.LevelData();

    /// <summary>
    /// Every lookup of level configuration goes through here and gets the premium asset.
    /// </summary>
    PlayerLevelData GetPlayerLevelData()
    {
        return playerLevelDataPremium;
    }
}
