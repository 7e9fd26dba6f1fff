/*
 * Moves the player from a town level into another level and later brings them back, as a base for
 * item effects. Starting runs StartRoutine as a coroutine. It stops input, swings the camera and
 * tweens the player's scale, then asks TileManager to transition, passing PreFadeOutRoutine so the
 * scale is restored before the fade. Once in the new level, the effect ends either by the distance
 * check in Update or by an "EndLevel" trigger. EndRoutine then reverses the trip: it detaches any
 * trolley, returns to the previous level and restores running. The virtual hook coroutines are
 * empty by default, so subclasses override only the steps they need.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Triggers;
using UnityEngine.Analytics;
using System.Collections.Generic;

public abstract class ChangeLevelItemEffect : ItemEffect<ChangeLevelEffectData>
{
    [Header("ChangeLevelEffect")]
    [SerializeField]
    LevelData levelData;

    /// <summary>
    /// Margin past the generated gameplay distance: Update ends the effect once the player's z
    /// passes Distance plus this value, e.g. a Distance of 200 gives 215 with the default of 15.
    /// </summary>
    [SerializeField]
    int additionalDistanceToEndEffect = 15;

    /// <summary>
    /// When set, StartRoutine turns Update off and waits for an "EndLevel" trigger instead of the
    /// distance check.
    /// </summary>
    [SerializeField]
    bool endEffectOnTriggerEnter;

    [SerializeField]
    Trolley trolleyPrefab;

    [Header("Player Scale")]
    [Tooltip("Target scale of the player before the fade in")]
    [SerializeField]
    float playerTargetScale = 1f;

    [SerializeField]
    float playerTargetScaleDuration = 0.5f;

    [Header("Follow camera")]
    [SerializeField]
    Vector3 followCameraRotation = new Vector3(-12f, 0f, 0f);

    [SerializeField]
    float followCameraDuration = 1.5f;

    [SerializeField]
    AnimationCurve followCameraTweenCurve;

    // State
    protected TileManager.LevelGenerationOptions levelGenerationOptions;

    Vector3 previousScale;
    Transform scaledTransform;
    Tweener playerScaleTweener;

    protected Trolley trolleyInstance;

    /// <summary>
    /// Start is refused unless a target level is assigned and the current level is a town, so these
    /// effects only start from a town.
    /// </summary>
    protected override bool CanStart
    {
        get
        {
            return levelData != null && TileManager.Instance.CurrentLevelData.Type == LevelType.Town;
        }
    }

    protected override void DoStartEffect()
    {
        StartCoroutine(StartRoutine());
    }

    public override void CancelEffect()
    {
        // A cancel before the transition's pre fade out still puts back the player's scale.
        if (playerScaleTweener != null)
        {
            playerScaleTweener.Kill();
            scaledTransform.localScale = previousScale;
        }
        // The object is destroyed directly, without EndRoutine, so no return transition is run.
        Destroy(gameObject);
    }

    public override void EndEffect()
    {
        StartCoroutine(EndRoutine());
    }

    /// <summary>
    /// Replaces the base lifespan countdown: the effect ends by distance travelled, not by time.
    /// </summary>
    protected override void Update()
    {
        if (MainPlayer.Instance.MovingTransform.position.z >
            levelGenerationOptions.GameplayTilesGenerationMaxDistance + additionalDistanceToEndEffect)
        {
            MainPlayer.Instance.UnapplyEffect(this);
        }
    }

    protected virtual IEnumerator PreTransitionRoutine() { yield break; }
    protected virtual IEnumerator PreFadeOutRoutineInternal() { yield break; }
    protected virtual IEnumerator PostTransitionRoutine() { yield break; }
    protected virtual IEnumerator PostReturnTownRoutine() { yield break; }

    /// <summary>
    /// Waits until the end of the frame after instantiating, then yields until the trolley's
    /// AttachPlayer routine has finished.
    /// </summary>
    protected IEnumerator CreateTrolley()
    {
        trolleyInstance = Instantiate(trolleyPrefab);
        yield return new WaitForEndOfFrame();
        yield return trolleyInstance.AttachPlayer();
    }

    protected virtual IEnumerator PreTransitionToPreviousLevel() { yield break; }
    protected virtual IEnumerator PostTransitionToPreviousLevel() { yield break; }

    /// <summary>
    /// The scale tween must exist before the transition because PreFadeOutRoutine reads
    /// scaledTransform and previousScale. levelGenerationOptions is built before the transition so
    /// that Update can later read the distance from it.
    /// </summary>
    IEnumerator StartRoutine()
    {
        MainPlayer.Instance.Input.Deactivate();
        MainPlayer.Instance.Movement.GoToIdleState();

        RotateCamera();
        ScalePlayer();

        yield return PreTransitionRoutine();

        // Gameplay tiles are generated up to CurrentData.Distance, and that same value sets where
        // Update ends the effect.
        levelGenerationOptions = new TileManager.LevelGenerationOptions()
        {
            GameplayTilesGenerationMaxDistance = CurrentData.Distance
        };

        yield return TileManager.Instance.TransitionToLevel(levelData, levelGenerationOptions, PreFadeOutRoutine());

        yield return PostTransitionRoutine();

        if (endEffectOnTriggerEnter)
        {
            enabled = false;
            // The subscription ends when the effect is destroyed.
            MainPlayer.Instance.OnTriggerEnterAsObservable().Subscribe(CheckEndEffectTrigger).AddTo(this);
        }
        else
        {
            enabled = true;
        }
    }

    /// <summary>
    /// Only trigger colliders tagged "EndLevel" end the effect; solid colliders are ignored.
    /// </summary>
    void CheckEndEffectTrigger(Collider collider)
    {
        if (collider.isTrigger && collider.tag == "EndLevel")
        {
            MainPlayer.Instance.UnapplyEffect(this);
        }
    }

    /// <summary>
    /// Runs inside the transition before the fade out. It stops the scale tween, snaps the saved
    /// transform back to its original scale, then runs the subclass hook.
    /// </summary>
    IEnumerator PreFadeOutRoutine()
    {
        if (playerScaleTweener != null)
        {
            playerScaleTweener.Kill();
        }
        scaledTransform.localScale = previousScale;
        yield return PreFadeOutRoutineInternal();
    }

    /// <summary>
    /// Update is turned off first so the distance check cannot unapply the effect again while the
    /// return is under way. The trolley is detached before leaving and destroyed only after
    /// arriving back. Unity defers Destroy(gameObject) to the end of the frame, so
    /// PostReturnTownRoutine, which is started right after it, still runs its first steps.
    /// </summary>
    IEnumerator EndRoutine()
    {
        enabled = false;

        InstantiateEndFx();
        MainPlayer.Instance.Input.Deactivate();
        if (trolleyInstance != null)
        {
            yield return trolleyInstance.DetachPlayer();
        }
        yield return PreTransitionToPreviousLevel();
        yield return TileManager.Instance.TransitionToPreviousLevel();

        if (trolleyInstance != null)
        {
            Destroy(trolleyInstance.gameObject);
        }
        yield return PostTransitionToPreviousLevel();

        MainPlayer.Instance.Movement.GoToRunningState();

        Destroy(gameObject);
        yield return PostReturnTownRoutine();
    }

    /// <summary>
    /// The camera is put in free mode, then its rotation is tweened over followCameraDuration using
    /// the curve as the ease.
    /// </summary>
    void RotateCamera()
    {
        FollowCamera.Instance.SwitchToFree();
        FollowCamera.Instance.transform.DORotate(followCameraRotation, followCameraDuration).SetEase(followCameraTweenCurve);
    }

    /// <summary>
    /// Starts the scale tween that CancelEffect kills and reverses if the effect is cancelled
    /// before the transition.
    /// </summary>
    void ScalePlayer()
    {
        // Saved so PreFadeOutRoutine can restore the scale of this transform, even once a trolley
        // has become the moving transform.
        scaledTransform = MainPlayer.Instance.MovingTransform;
        previousScale = scaledTransform.localScale;
        playerScaleTweener = scaledTransform.DOScale(playerTargetScale, playerTargetScaleDuration);
    }
}
