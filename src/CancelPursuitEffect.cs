/*
 * Item effect that damages the current pursuer and can be used only while a pursuer exists and is
 * active. Awake subscribes to the manager's current pursuer. Each new pursuer's IsActive stream
 * then drives isAvailable, and a null pursuer clears availability and drops that inner
 * subscription.
 */
using UnityEngine;
using UniRx;
using System;

[Serializable]
public class CancelPursuitEffectData : ItemSpecialEffectData
{
	public int Damage = 1;
}

public class CancelPursuitEffect : ItemSpecialEffect<CancelPursuitEffectData>
{
	IDisposable pursuerSubscription;

	protected override void Awake()
	{
		base.Awake();

		PursuerManager.Instance.CurrentPursuer.Subscribe(OnPursuerUpdated);
	}

	public override void Initialize()
	{
		base.Initialize();

		// Starts unavailable until the pursuer streams report an active pursuer.
		isAvailable.Value = false;
	}

	public override string GetDescription(int level)
	{
		return LocalizationManager.Instance.GetText("ITEM_DESCRIPTION_" + TypeEffect.ToString(), dataTable [level].Damage);
	}

	public override string GetLevelUpgradeDescription(int level)
	{
        int damage = dataTable [level].Damage;
        // Reads the previous level's entry, so level must be at least 1. The text shows the damage
        // gained, e.g. damage 1 then 3 gives 2.
        int damage_before = dataTable [level - 1].Damage;
        return LocalizationManager.Instance.GetText("ITEM_UPGRADE_DESC_CANCELPURSUIT", damage - damage_before);
	}

	public override bool StartEffect()
	{
		if (base.StartEffect())
		{
			// Ends the effect at once and recomputes availability from the pursuer's present
			// state. The method returns false whether or not base.StartEffect succeeds.
			EndEffect();

			isAvailable.Value = PursuerManager.Instance.CurrentPursuer.Value != null && PursuerManager.Instance.CurrentPursuer.Value.IsActive.Value;
		}

		return false;
	}

	protected override void DoStartEffect()
	{
		PursuerManager.Instance.ApplyDamage(CurrentData.Damage, true);
	}

    void OnPursuerUpdated(Pursuer pursuer)
    {
        if (pursuer == null)
        {
			isAvailable.Value = false;

			if (pursuerSubscription != null)
            {
				pursuerSubscription.Dispose();
				pursuerSubscription = null;
            }
		}
        else
        {
			pursuerSubscription = pursuer.IsActive.Subscribe(OnCurrentPursuerIsActiveUpdated);
		}
    }

    void OnCurrentPursuerIsActiveUpdated(bool is_active)
    {
        isAvailable.Value = is_active;
    }
}
