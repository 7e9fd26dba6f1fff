/*
 * Tracks progress toward one mission objective, either as a running total or as a run of events
 * that must fall within a time window. Subclasses or callers feed progress through UpdateMission
 * every frame and through the TriggerEventMission overloads; both funnel into IncreaseAmount after
 * CanIncrease checks the world, event type and state. Initialize restores the saved count, which
 * GetStringAmount produces. Complete saves through MissionManager and then raises IsCompleted for
 * subscribers.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class MissionData : ScriptableObject {
    [Header ("MissionData")]
    public WorldType World;
    public string DescriptionKey;
    public float Amount;
    [Tooltip("0 = infiny")]
    public float Duration;
    public bool InOneRun;
    public MissionEventType Type;
    public bool WantsToCollectInARow;
    public float MaxTimeToDoObjective;
    /// <summary>
    /// Counts progress in Amount's units, or events for in-a-row missions. Complete forces it to
    /// exactly Amount.
    /// </summary>
    protected float currentAmount;

    private float currentDuration;
    /// <summary>
    /// Holds the timestamps of the latest events for in-a-row missions. It is only created by
    /// Initialize on the path where the mission is not already complete.
    /// </summary>
    private List<float> times;
    protected bool isActive = true;

    protected BoolReactiveProperty isCompleted = new BoolReactiveProperty (false);
    public IReadOnlyReactiveProperty<bool> IsCompleted { get { return isCompleted; } }

    /// <summary>
    /// Fraction done, for example 30 of 60 gives 0.5.
    /// </summary>
    public float Completion {
        get {
            return currentAmount / Amount;
        }
    }

    /// <summary>
    /// A Duration of 0 means no time limit. Once the elapsed time passes Duration, isActive goes
    /// false, so CanIncrease refuses all further progress until Initialize resets it.
    /// </summary>
    public virtual void UpdateMission(float delta_time) {
        if (Duration != 0 && isActive == true && IsCompleted.Value == false) {
            currentDuration += delta_time;
            if (currentDuration > Duration) {
                isActive = false;
            }
        }
    }

    public void Complete(bool save_progression) {
        isActive = false;
        // Setting the count before saving makes GetStringAmount return Amount even for an InOneRun
        // mission, because isCompleted is not yet true at save time.
        currentAmount = Amount;
        if (save_progression) {
            MissionManager.Instance.SaveMissions();
        }
        isCompleted.Value = true;
        Debug.LogFormat("MissionData Finished : {0}", Type.ToString());
    }

    /// <summary>
    /// In-a-row descriptions also pass the time window as a second format argument.
    /// </summary>
    public virtual string GetDescription() {
        if (WantsToCollectInARow) {
            return LocalizationManager.Instance.GetText(DescriptionKey, Amount, MaxTimeToDoObjective);
        }
        return LocalizationManager.Instance.GetText(DescriptionKey, Amount);
    }

    public virtual void TriggerEventMission(MissionEventType type) {
        if (CanIncrease(type)) {
            IncreaseAmount (1);
        }
    }

    public virtual void TriggerEventMission(MissionEventType type, int amount) {
        if (CanIncrease(type)) {
            IncreaseAmount (amount);
        }
    }

    /// <summary>
    /// The base ignores boolean and item-effect events. MissionDataInput and MissionDataItem count
    /// them.
    /// </summary>
    public virtual void TriggerEventMission(MissionEventType type, bool value) {}

    public virtual void TriggerEventMission(MissionEventType type, ItemEffectType effect_type) {}

    /// <summary>
    /// data holds the saved count as GetStringAmount wrote it (seconds of pursuit keep their
    /// fraction); anything unparsable starts the mission at zero.
    /// </summary>
    public virtual void Initialize(string data) {
        float current_amount;
        if (float.TryParse(data, out current_amount)) {
            currentAmount = current_amount;
        }
        else {
            currentAmount = 0;
        }

        // A saved count at or above Amount completes the mission without saving again and skips
        // the resets below.
        if (currentAmount >= Amount) {
            Complete(false);
            return;
        }

        // An InOneRun mission keeps only its completion across runs. For example, with Amount 5, a
        // saved "3" still restarts at 0.
        if (InOneRun) {
            currentAmount = 0;
        }
            
        currentDuration = 0;
        isActive = true;
        isCompleted.Value = false;
        times = new List<float>();
    }

    public string GetStringAmount() {
        // An unfinished InOneRun mission saves "0", which matches the reset Initialize would apply
        // anyway.
        if (!InOneRun || isCompleted.Value || currentAmount == Amount) {
            return currentAmount.ToString();
        }

        return "0";
    }

    /// <summary>
    /// All four conditions must hold: a matching world, a matching event type, not completed, and
    /// still active.
    /// </summary>
    protected bool CanIncrease(MissionEventType type) {
        return IsSameWorld(TileManager.Instance.CurrentLevelData.Type) && type == Type && !isCompleted.Value && isActive;
    }

    /// <summary>
    /// The type-free check, used by the frame-driven subclasses, also refuses progress while no
    /// level data is loaded.
    /// </summary>
    protected bool CanIncrease() {
        if (TileManager.Instance.CurrentLevelData == null) {
            return false;
        }
        return IsSameWorld(TileManager.Instance.CurrentLevelData.Type) && !isCompleted.Value && isActive ;
    }

    protected void IncreaseAmount(float value) {
        // In cumulative mode the value adds to the total. In in-a-row mode the value is ignored
        // and each call records one timestamp.
        if (!WantsToCollectInARow) {
            currentAmount += value;
            if (currentAmount >= Amount) {
                Complete (true);
            }
        }
        else if (WantsToCollectInARow) {
            CheckTimer();
        }
    }

    protected void CheckTimer() {
        times.Add(Time.time);

        // Keeps only the latest Amount timestamps. For example, with Amount 3 and
        // MaxTimeToDoObjective 5, events at 10, 12 and 14 complete the mission because 14 - 10 <
        // 5. Events at 10, 12 and 16 do not, and the next event drops 10.
        if (times.Count > Amount) {
            times.RemoveAt(0);
        }
        if (times.Count == Amount && times[(int)Amount - 1] - times[0] < MaxTimeToDoObjective) {
            Complete(true);
        }
    }

    protected bool IsSameWorld(LevelType current_level) {
        // All matches every level. The other worlds match their own level type; Cloud pairs with
        // Clouds.
        if (World == WorldType.All) {
            return true;
        }
        else if (World == WorldType.Sewer && current_level == LevelType.Sewer) {
            return true;
        }
        else if (World == WorldType.Cloud && current_level == LevelType.Clouds) {
            return true;
        }
        else if (World == WorldType.Town && current_level == LevelType.Town) {
            return true;
        }
        return false;
    }
}
