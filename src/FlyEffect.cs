/*
 * Lifts the player to a flight height with a rocket prop for the item's lifespan, then lands them
 * when the way is clear. Start saves the current movement settings and swaps in flight settings
 * whose speed covers FlightDistance in LifeSpan. It then tweens the height up before entering the
 * flying state. On end, it checks below and ahead for obstacles. If both are clear, it restores
 * the saved movement and tweens the player down to the ground under the effect. Otherwise it turns
 * Update back on so the end can be tried again. Cancel restores the player only while the flight
 * is in use.
 */
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class FlyEffectData : ItemSpecialEffectData
{
    /// <summary>
    /// Distance to cover in flight; DoStartEffect divides it by LifeSpan to get the flight speed.
    /// </summary>
    public float FlightDistance;
}

public class FlyEffect : ItemSpecialEffect<FlyEffectData>
{
    [SerializeField]
    AnimationCurve curveFlyDown;
    [SerializeField]
    AnimationCurve curveFlyOff;
    [Header("FlyEffect")]
    [SerializeField]
    float timeToFlyOff = 0.5f;
    [SerializeField]
    float timeToFlyDown = 0.5f;
    [SerializeField]
    PlayerProp rocketPrefab;
    [SerializeField]
    [Tooltip("Speed will be calculated at the StartEffect")]
    LevelData.PlayerMovementLevelData playerMovementInFly;

    /// <summary>
    /// Movement settings and speed in use before the flight, put back by ResetPlayer.
    /// </summary>
    LevelData.PlayerMovementLevelData previousPlayerMovementLevelData;
    float previousRunningSpeed;
    Animator playerAnimator;
    PlayerProp rocketInstance;
    MainPlayer mainPlayer;
    Tween flyTween;

    protected override void Awake()
    {
        base.Awake();
        mainPlayer = MainPlayer.Instance;
        playerAnimator = mainPlayer.GetComponentInChildren<Animator>();
    }

    public override void CancelEffect()
    {
        enabled = false;

        if (flyTween != null)
        {
            flyTween.Kill();
        }
        if (loopFxInstance != null)
        {
            Destroy(loopFxInstance.gameObject);
        }

        // Only a flight under way has a player to put back (a Refill cancels the idle effect too).
        if (state.Value == SpecialEffectState.InUse)
        {
            ResetPlayer();
            mainPlayer.Movement.GoToRunningState();
            mainPlayer.DetachProp(rocketInstance);
        }
    }

    protected override void DoStartEffect()
    {
        playerAnimator.SetFloat("FlyingPercent", 0.1f);
        previousPlayerMovementLevelData = mainPlayer.Movement.CurrentMovementLevelData;
        previousRunningSpeed = mainPlayer.Movement.Speed;
        // Speed that covers exactly FlightDistance within LifeSpan, e.g. 100 over 5 seconds gives
        // 20 per second.
        playerMovementInFly.ConstantSpeed = CurrentData.FlightDistance / CurrentData.LifeSpan;
        mainPlayer.Movement.SetLevelData(playerMovementInFly, playerMovementInFly.ConstantSpeed);
        mainPlayer.Movement.GoToIdleState();
        PursuerManager.Instance.RemovePursuer();
        // Rises to the flight height over timeToFlyOff; the flying state is entered only when the
        // rise completes, so the player idles until then.
        flyTween = mainPlayer.MovingTransform.DOMoveY(playerMovementInFly.PositionY, timeToFlyOff)
                    .SetEase(curveFlyOff)
                    .OnComplete(() => mainPlayer.Movement.GoToFlyingState());
        rocketInstance = Instantiate(rocketPrefab);
        mainPlayer.AttachProp(rocketInstance);

        FollowCamera.Instance.SwitchToFly();
    }

    public override void EndEffect()
    {
        // End requests are ignored unless the flight is in use.
        if (state.Value != SpecialEffectState.InUse) return;

        if (CanEndFly())
        {
            RaycastHit hitData;
            // The downward ray has no length limit; if it hits nothing, hitData.point stays at
            // zero and the landing goes to height 0.
            Physics.Raycast(transform.position, Vector3.down, out hitData);
            ResetPlayer();
            flyTween = mainPlayer.MovingTransform.DOMoveY(hitData.point.y, timeToFlyDown)
                        .SetEase(curveFlyDown)
                        .OnComplete(() =>
                        {
                            mainPlayer.Movement.GoToRunningState();
                            mainPlayer.DetachProp(rocketInstance);
                        });

            base.EndEffect();
        }
        else
        {
            // Landing is not clear yet; Update runs again so the end can be attempted later.
            enabled = true;
        }
    }

    /// <summary>
    /// Restores the pre-flight movement settings and speed, and sets FlyingPercent to the opposite
    /// sign of the value set at start.
    /// </summary>
    void ResetPlayer()
    {
        if (mainPlayer == null) return;

        mainPlayer.Movement.GoToIdleState();
        mainPlayer.Movement.SetLevelData(previousPlayerMovementLevelData, previousRunningSpeed);
        playerAnimator.SetFloat("FlyingPercent", -0.1f);
    }

    /// <summary>
    /// Landing is allowed only if no "obstacle" tag lies within 5 units below the effect and none
    /// lies within 10 units ahead at height 1. A ray that hits nothing counts as clear.
    /// </summary>
    bool CanEndFly()
    {
        RaycastHit hitData;
        var canEndFly = true;
        var hitGround = true;

        if (Physics.Raycast(transform.position, Vector3.down, out hitData, 5f))
        {
            var hitTransform = hitData.transform;
            if (hitTransform.tag == "obstacle")
            {
                hitGround = false;
            }
        }
        if (Physics.Raycast(new Vector3(transform.position.x, 1, transform.position.z), 
                            transform.forward, out hitData, 10f))
        {
            var hitTransform = hitData.transform;
            if (hitTransform.tag == "obstacle")
            {
                canEndFly = false;
            }
        }
        return canEndFly && hitGround;
    }
}
