/*
 * Describes one tutorial and arms it. Initialize instantiates the executor prefab, may preload it,
 * and, depending on the type, subscribes to the event that should start it. Sewer runs once a
 * pursuer appears while a sewer level is current. Pursuit attaches a trigger to the pursuer in a
 * town level and runs when the player enters it. Clouds runs on a change to a clouds level, if
 * tilt input is available. Complete disposes the subscription, and ExecuteTutorial runs the
 * executor as a coroutine on the game manager.
 */
using SynoNix;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class TutorialData : ScriptableObject
{
    public enum TutorialType
    {
        Controls,
        Pursuit,
        Sewer,
        Clouds
    }

    public TutorialActionExecutor TutorialActionExecutorPrefab;
    public TutorialTile TilePrefab;

    public TutorialType Type;
    public bool MustPreload;
    public Vector3 PollyTriggerOffset = new Vector3(0.0f,0.0f,-10.0f);
    public Vector3 PollyTriggerColliderSize = new Vector3(5,5,1);
    public Vector3 PollyTriggerColliderCenter = new Vector3(0.0f,2.0f,0.0f);
    public bool CanDisplayHUDWhenFinished = true;

    private Subject<Unit> subject;
    private IDisposable subscription;
	private TutorialActionExecutor executorInstance;
    /// <summary>
    /// Returns false only for Clouds when neither gyroscope nor accelerometer is usable, after the
    /// executor has already been created. Controls subscribes to nothing and returns true.
    /// </summary>
    public bool Initialize()
    {
        InstantiateExecutor();
        if (MustPreload)
        {
            executorInstance.Preload();
        }

        if(Type == TutorialType.Sewer)
        {
            this.subscription = PursuerManager.Instance.CurrentPursuer.Where(pursuer => pursuer != null && TileManager.Instance.CurrentLevelData.Type == LevelType.Sewer).Subscribe(pursuer => 
            {
                ExecuteTutorial();
            });
        }
        else if (Type == TutorialType.Pursuit)
        {
            this.subscription = PursuerManager.Instance.CurrentPursuer.Where(pursuer => pursuer != null &&  TileManager.Instance.CurrentLevelData.Type == LevelType.Town).Subscribe(pursuer =>
            {
                RegisterToPolly(pursuer);
            });
        }
        else if (Type == TutorialType.Clouds)
        {
            GyroscopeHelper l_GyroscopeControls = new GyroscopeHelper();
            l_GyroscopeControls.Enable();
            if (l_GyroscopeControls.CanUseGyroscope || l_GyroscopeControls.CanUseAccelerometer)
            {
                // FromEvent turns the level-changed delegate into an observable, adding the
                // handler on subscribe and removing it when the subscription is disposed.
                this.subscription = Observable.FromEvent<TileManager.OnLevelChangedDelegate, LevelData>(h => level_data => h(level_data), h => TileManager.Instance.OnLevelChanged += h, h => TileManager.Instance.OnLevelChanged -= h).Where(level_data => level_data.Type == LevelType.Clouds).Subscribe(level_data =>
                {
                    ExecuteTutorial();
                });
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    public void Complete()
    {
        // Still null for Controls, for a failed Clouds setup, or if Initialize never ran.
        if (this.subscription != null)
        {
            this.subscription.Dispose();
        }
    }

    public void ExecuteTutorial()
    {
        // The game manager hosts the coroutine because a ScriptableObject cannot start one itself.
        GameManager.Instance.StartCoroutine(executorInstance.Run(this));
    }

    private void InstantiateExecutor ()
    {
        executorInstance = Instantiate(TutorialActionExecutorPrefab);
        executorInstance.transform.SetParent(PlayerProgressionManager.Instance.transform);
    }

    private void RegisterToPolly(Pursuer pursuer)
    {
        GameObject l_Trigger = new GameObject("TutorialTrigger");
        BoxCollider l_Collider = l_Trigger.AddComponent<BoxCollider>();
        l_Collider.isTrigger = true;
        l_Collider.center = PollyTriggerColliderCenter;
        l_Collider.size = PollyTriggerColliderSize;
        l_Trigger.transform.SetParent(pursuer.transform);
        // Set after parenting, so the offset is local to the pursuer; the default of (0,0,-10)
        // places the trigger 10 units along its negative local z.
        l_Trigger.transform.localPosition = PollyTriggerOffset;
        l_Trigger.OnTriggerEnterAsObservable().Where(collider => { return collider.tag == "Player"; }).Subscribe(collider =>
        {
            ExecuteTutorial();
        });
    }
}
