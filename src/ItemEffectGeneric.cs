/*
 * Gives effects a per-level data table, a lifespan timer, a player prop, and start, loop and end
 * fx. Initialize picks the table row for the player's item level. StartEffect validates, arms the
 * timer, adds score, attaches the prop, spawns the fx and calls the subclass's DoStartEffect.
 * Update counts down and asks the player to unapply the effect when time runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Analytics;
using SynoNix;

public abstract class ItemEffect<_DATA_TYPE_> : ItemEffect where _DATA_TYPE_ : ItemEffectData
{
    [SerializeField]
    protected _DATA_TYPE_[] dataTable;
    /// <summary>
    /// Seconds remaining, counted down in Update from CurrentData.LifeSpan.
    /// </summary>
    protected float lifeSpan;
    protected Fx loopFxInstance;

    [SerializeField]
    PlayerProp playerPropPrefab;
    [SerializeField]
    Fx startFxPrefab;
    [SerializeField]
    Fx loopFxPrefab;
    [SerializeField]
    Fx endFxPrefab;

    protected PlayerProp playerPropInstance;

    public _DATA_TYPE_ CurrentData { get; private set; }

    /// <summary>
    /// Fraction of time left, e.g. 2 of 5 seconds gives 0.4; effects without a lifespan report 0.
    /// </summary>
    public override float TimerRatio
    {
        get
        {
            if (CurrentData.HasLifeSpan)
            {
                return lifeSpan / CurrentData.LifeSpan;
            }
            return 0;
        }
    }

    public override bool HasLifeSpan { get { return CurrentData.HasLifeSpan; } }

    public override string GetDescription(int level)
    {
        return LocalizationManager.Instance.GetText("ITEM_DESCRIPTION_" + TypeEffect.ToString(), dataTable[level].LifeSpan);
    }

    public override string GetLevelUpgradeDescription(int level)
    {
        // Gain over the previous level in whole seconds: 7.5 and 5 truncate to 7 and 5, giving 2.
        // The level must be at least 1.
        var newValue = (int)dataTable[level].LifeSpan;
        var oldValue = (int)dataTable[level - 1].LifeSpan;
        return LocalizationManager.Instance.GetText("ITEM_UPGRADE_DESC_SECONDS", newValue - oldValue);
    }

    protected virtual bool CanStart { get { return true; } }
    protected virtual bool CanInstantiateEndEffect { get { return true; } }

    /// <summary>
    /// Update stays off until StartEffect, so the countdown cannot run before the effect has
    /// started.
    /// </summary>
    protected virtual void Awake()
    {
        enabled = false;
    }

    protected virtual void Update()
    {
        lifeSpan -= Time.deltaTime;
        if (lifeSpan < 0)
        {
            enabled = false;
            MainPlayer.Instance.UnapplyEffect(this);
        }
    }

    public override void Initialize()
    {
        var progressionLevel = PlayerProgressionManager.Instance.GetItemProgression(typeEffect).ItemLevel;
        if (dataTable != null && dataTable.Length > 0)
        {
            // A level beyond the table is clamped, e.g. level 4 with three rows uses row 2. A
            // missing or empty table leaves CurrentData null, and StartEffect then refuses.
            progressionLevel = Mathf.Min(dataTable.Length - 1, progressionLevel);
            CurrentData = dataTable[progressionLevel];
        }
        else
        {
            Debug.LogWarningFormat("ItemEffect {0} has an invalid DataTable", name);
        }
    }

    public override bool StartEffect()
    {
        if (CurrentData == null || !CanStart || !MainPlayer.Instance.CanStartEffect)
        {
            Debug.LogWarningFormat("Can not start ItemEffect {0}", name);
            enabled = false;
            return false;
        }

        // Effects without a lifespan never run Update and so never time out on their own.
        enabled = CurrentData.HasLifeSpan;
        lifeSpan = CurrentData.LifeSpan;
        ScoreManager.Instance.AddScore(CurrentData.Score);
        MissionManager.Instance.TriggerEventMission(MissionEventType.CollectItem, TypeEffect);

        // Instantiante the prop that will be shown on the player
        if (playerPropPrefab != null)
        {
            playerPropInstance = Instantiate(playerPropPrefab);
            MainPlayer.Instance.AttachProp(playerPropInstance, false);
        }

        // Runs the collect event and start fx before DoStartEffect; the loop fx comes after it and
        // is parented to this effect.
        CollectItemEvent();
        InstantiateFx(startFxPrefab);
        DoStartEffect();
        loopFxInstance = InstantiateFx(loopFxPrefab, true);

        var eventKey = "UsedItem";
        var eventData = new Dictionary<string, object>();
        eventData.Add("Item", TypeEffect.ToString());
        eventData.Add("Level", PlayerProgressionManager.Instance.GetItemProgression(typeEffect).ItemLevel);
        Analytics.CustomEvent(eventKey, eventData);

        return true;
    }

    public override void EndEffect()
    {
        // Destroy is deferred to the end of the frame, so detaching the prop after it still runs.
        InstantiateEndFx();
        base.EndEffect();

        // Destroy the effect on the player
        if (playerPropInstance != null)
        {
            MainPlayer.Instance.DetachProp(playerPropInstance, false);
        }
    }

    protected virtual void CollectItemEvent()
    {
        MissionManager.Instance.TriggerEventMission(MissionEventType.ObjectCollecting);
    }

    /// <summary>
    /// Removes the loop fx first; subclasses can suppress the end fx through
    /// CanInstantiateEndEffect.
    /// </summary>
    protected void InstantiateEndFx()
    {
        // Destroy the loop effect if there is one
        if (loopFxInstance != null)
        {
            Destroy(loopFxInstance.gameObject);
        }

        if (CanInstantiateEndEffect)
        {
            InstantiateFx(endFxPrefab);
        }
    }

    protected abstract void DoStartEffect();

    /// <summary>
    /// Returns null when no prefab is set. Attached fx are parented to this effect; the others only
    /// copy its transform once.
    /// </summary>
    protected Fx InstantiateFx(Fx fx_prefab, bool attach_to_item = false)
    {
        if (fx_prefab != null)
        {
            Fx fxInstance = Instantiate(fx_prefab);
            if (attach_to_item)
            {
                SynoNix.TransformExtensions.SetParent(fxInstance.transform, this.transform, true, true, false);
            }
            else
            {
                fxInstance.transform.CopyTransform(this.transform);
            }
            return fxInstance;
        }
        return null;
    }
}
