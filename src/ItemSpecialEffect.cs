/*
 * Runs a reusable item effect through the cycle Ready → InUse → InCooldown → Ready and exposes
 * state and availability as read-only reactive properties. StartEffect only runs from Ready while
 * available and when the base start succeeds. It then moves the object under the main player.
 * EndEffect moves the object back under ItemManager, sets the cooldown and re-enables the
 * component. Update counts lifeSpan down for both phases, then either ends the effect or returns
 * it to Ready. TimerRatio reports progress within the current phase.
 */
using UnityEngine;

using SmartLocalization;

using System;

using DG.Tweening;

using UniRx;

using SynoNix;

public abstract class ItemSpecialEffect<_DATA_TYPE> : ItemEffect<_DATA_TYPE>, IItemSpecialEffect where _DATA_TYPE : ItemSpecialEffectData
{
	[SerializeField]
	private string displayName;

	/// <summary>
	/// Starts as Ready and is set back to Ready by Initialize, so a reused effect never resumes a
	/// stale phase.
	/// </summary>
	protected ReactiveProperty<SpecialEffectState> state = new ReactiveProperty<SpecialEffectState>(SpecialEffectState.Ready);
	protected BoolReactiveProperty isAvailable = new BoolReactiveProperty(true);

	private float cooldown;

	public ItemEffect ItemEffect
	{
		get { return this; }
	}

	public string DisplayName
	{
		get 
		{
			return displayName; 
		}
	}

	public IReadOnlyReactiveProperty<SpecialEffectState> State
	{
		get { return state; }
	}

	public IReadOnlyReactiveProperty<bool> IsAvailable
	{
		get { return isAvailable; }
	}

	public override float TimerRatio
	{
		get
		{
			switch(state.Value)
			{
			case SpecialEffectState.InUse:
				return base.TimerRatio; // Use the Item Effect ratio
			case SpecialEffectState.InCooldown:
				// Rises from 0 to 1 as lifeSpan falls: with cooldown 10 and lifeSpan 2.5 the ratio
				// is 1 - 0.25 = 0.75.
				return 1.0f - (lifeSpan / cooldown);
			default:
				return 1.0f;
			}
		}
	}

	protected override bool CanStart
	{
		get
		{
			// Start is allowed only in Town levels, only when the player's movement state allows
			// special eggs, and only while Ready and available.
			return 
				MainPlayer.Instance.Movement.CurrentState.CanUseSpecialEgg &&
				TileManager.Instance.CurrentLevelData.Type == LevelType.Town &&
				state.Value == SpecialEffectState.Ready &&
				isAvailable.Value;
		}
	}

	protected override void Update()
	{
		lifeSpan -= Time.deltaTime;
		if (lifeSpan < 0f)
		{
			// Disabling stops the countdown, and EndEffect re-enables it, so the same lifeSpan
			// field times both the use and the cooldown.
			enabled = false;
			if (state.Value == SpecialEffectState.InUse)
			{
				EndEffect();
			}
			else if(state.Value == SpecialEffectState.InCooldown)
			{
				state.Value = SpecialEffectState.Ready;
			}
		}
	}

	public override bool StartEffect()
	{
		if (state.Value != SpecialEffectState.Ready)
			return false;
		
		if (!isAvailable.Value)
			return false;
		
		if (!base.StartEffect())
			return false;
		
		transform.SetParent( MainPlayer.Instance.transform, true, true, false );
		state.Value = SpecialEffectState.InUse;
		return true;
	}

	public override void EndEffect()
	{
		if(state.Value != SpecialEffectState.InUse)
			return;
		
		InstantiateEndFx();
		if (playerPropInstance != null)
			MainPlayer.Instance.DetachProp(playerPropInstance, false);
		transform.SetParent( ItemManager.Instance.transform, true, true, false );
		state.Value = SpecialEffectState.InCooldown;
		// Both fields get the same value, so TimerRatio begins the cooldown at exactly 0.
		lifeSpan = cooldown = ItemManager.Instance.GetSpecialItemCooldown();
		enabled = true;
	}

	public override void Initialize()
	{
		base.Initialize();
		state.Value = SpecialEffectState.Ready;
	}

	protected override void CollectItemEvent()
	{
		MissionManager.Instance.TriggerEventMission(MissionEventType.UseSpecialEffect, TypeEffect);
	}
}
