/*
 * Tracks the one active pursuer, grows its life with each scored kill and notifies registered
 * listeners. AddPursuer stores the pursuer in a reactive property, gives it the current life cap
 * and death count, then runs spawn callbacks. When the pursuer's IsActive turns true, it may raise
 * a start-pursuit mission event and then runs activation callbacks. RemovePursuer and Reset both
 * go through KillPursuer, which clears the property, runs death callbacks and destroys the object.
 * Awake must run before any other member, since it creates the property and the callback lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class PursuerManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the instance that woke last; other code reaches the pursuer through it.
    /// </summary>
    public static PursuerManager Instance { get; private set; }

    public ReactiveProperty<Pursuer> CurrentPursuer
    {
        get
        {
            return currentPursuer;
        }
    }

    /// <summary>
    /// Life given to the next pursuer: it grows by one per scored kill up to maxPursuerLife and
    /// drops back to its starting value on Reset.
    /// </summary>
    [SerializeField]
    private int currentMaxPursuerLife = 1;

    [SerializeField]
    private int maxPursuerLife = 10;

    [SerializeField]
    private int endPursuitScore = 100;

    /// <summary>
    /// Starting life captured in Awake from the serialized value, so Reset can undo the growth.
    /// </summary>
    private int minPursuerLife;
    /// <summary>
    /// Count of scored kills, passed to each new pursuer with its life; Reset does not clear it.
    /// </summary>
    private int deathCount;
    private ReactiveProperty<Pursuer> currentPursuer;
    /// <summary>
    /// Callbacks run in registration order, and nothing removes them, so a registrant stays
    /// notified for the manager's lifetime.
    /// </summary>
    private List<System.Action> spawnActions;
    private List<System.Action> activationActions;
    private List<System.Action> diedActions;

    private void Awake()
    {
        PursuerManager.Instance = this;
        currentPursuer = new ReactiveProperty<Pursuer>();
        minPursuerLife = currentMaxPursuerLife;
        spawnActions = new List<System.Action>();
        activationActions = new List<System.Action>();
        diedActions = new List<System.Action>();
    }

    public void AddPursuer(Pursuer pursuer_instance)
    {
        currentPursuer.Value = pursuer_instance;
        currentPursuer.Value.SetLife(currentMaxPursuerLife, deathCount);
        // The filter passes only true values, and TakeUntilDestroy ends the subscription when the
        // pursuer object is destroyed, so a dead pursuer cannot fire activation callbacks.
        currentPursuer.Value.IsActive.TakeUntilDestroy(currentPursuer.Value).Where(is_active => is_active).Subscribe((is_active) =>
        {
            if (currentPursuer.Value.CanActivatePursuitMissionEvents)
            {
                MissionManager.Instance.TriggerEventMission(MissionEventType.StartPursuit);
            }
            TriggerActivationActions();
        });
        // The activation subscription is already in place here, so a spawn callback that activates
        // the pursuer at once still triggers the activation callbacks.
        TriggerSpawnActions();
    }

    public void Reset()
    {
        if (CurrentPursuer.Value != null)
        {
            // Score 0 skips the life growth, death count, score and end-pursuit event; only the
            // death callbacks and destruction run.
            KillPursuer(0);
        }

        currentMaxPursuerLife = minPursuerLife;
    }

    public void RegisterActions(System.Action pursuer_spawn_action, System.Action pursuer_activation_action, System.Action pursuer_died_action)
    {
        if (pursuer_spawn_action != null)
        {
            spawnActions.Add(pursuer_spawn_action);
        }

        if (pursuer_activation_action != null)
        {
            activationActions.Add(pursuer_activation_action);
        }

        if (pursuer_died_action != null)
        {
            diedActions.Add(pursuer_died_action);
        }
    }

    /// <summary>
    /// Passing true removes the pursuer without reward. Passing false awards endPursuitScore, which
    /// also raises the next pursuer's life.
    /// </summary>
    public void RemovePursuer(bool reset_score = false)
    {
        if (reset_score)
        {
            KillPursuer(0);
        }
        else
        {
            KillPursuer(endPursuitScore);
        }
    }

    public void ApplyDamage(int damage, bool force = false)
    {
        if (currentPursuer.Value != null)
        {
            currentPursuer.Value.ApplyDamage(damage, force);
        }
    }

    private void KillPursuer(int score)
    {
        if (currentPursuer.Value == null)
        {
            return;
        }

        var pursuer = currentPursuer.Value;
        pursuer.Die();
        bool can_trigger_event_mission = currentPursuer.Value.CanActivatePursuitMissionEvents;
        // Cleared before the death callbacks run, so listeners that read CurrentPursuer see null.
        currentPursuer.Value = null;

        if (score != 0)
        {
            // Example: with currentMaxPursuerLife 9 and maxPursuerLife 10, the next pursuer gets
            // 10; from 10 it stays at 10.
            currentMaxPursuerLife = Mathf.Min(maxPursuerLife, currentMaxPursuerLife + 1);
            deathCount++;
            ScoreManager.Instance.AddScore(score);

            if (can_trigger_event_mission)
            {
                MissionManager.Instance.TriggerEventMission(MissionEventType.EndPursuit);
            }
        }

        TriggerDiedActions();
        // Destroyed after the death callbacks, through the reference saved before the property was
        // cleared.
        Destroy(pursuer.gameObject);
    }

    private void TriggerSpawnActions()
    {
        foreach (System.Action action in spawnActions)
        {
            action();
        }
    }

    private void TriggerActivationActions()
    {
        foreach (System.Action action in activationActions)
        {
            action();
        }
    }

    private void TriggerDiedActions()
    {
        foreach (System.Action action in diedActions)
        {
            action();
        }
    }
}
