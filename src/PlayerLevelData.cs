/*
 * Asset describing player progression: per-level missions and rewards, and distance thresholds
 * that unlock the pursuit and items, each with UI text keys, a sprite and a sound. It also holds
 * the tutorials and the currencies granted on first login.
 */
using UnityEngine;
using System.Collections.Generic;

using SynoNix;

public class PlayerLevelData : ScriptableObject
{
	// Specific level unlock
	[System.Serializable]
	public class Reward
	{
		public RewardData RewardData;
		public int   Amount;
	}

	[System.Serializable]
	public class LevelData
	{
		public List<MissionData>         Missions = new List<MissionData>();
        public List<Reward> Rewards = new List<Reward>();
        
	}

	public List<LevelData> Levels = new List<LevelData>();
	// Item unlock
	[System.Serializable]
	public class UnlockDistanceCondition
	{
		public int     Distance;

        public string  UIUnlockTitleLocaKey;
        public string  UIUnlockDescriptionLocaKey;
		public Sprite  UIUnlockSprite;
		public AudioClip AudioClip;
	}
	
	[System.Serializable]
	public class UnlockItemDistanceCondition : UnlockDistanceCondition
	{
		public ItemEffect ItemEffect;
	}

	/// <summary>
	/// The pursuit has one condition, while each item unlock gets its own entry in the list below.
	/// </summary>
	public UnlockDistanceCondition      PursuitDistanceCondition;
    public List<UnlockItemDistanceCondition>    ItemDistanceConditions   = new List<UnlockItemDistanceCondition>();

    // Tutorial
    public List<TutorialData>           Tutorials = new List<TutorialData>();

    [System.Serializable]
    public class FirstLoginRewardCurrency
    {
        public RewardDataCurrency Currency;
        public int Amount;
    }
    public List<FirstLoginRewardCurrency>   FirstLoginRewards = new List<FirstLoginRewardCurrency>();
}
