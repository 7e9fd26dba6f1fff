/*
 * Runs a chasing enemy behind the main player. A start trigger, or Start itself when no start
 * collider is set, launches StartPursuit; after that Update pushes the pursuer forward each frame,
 * faster than the player by the fraction addedSpeed, until it is within distanceToTryCatch and
 * queues a delayed CatchPlayer. Lane changes follow the player's CurrentLane through a
 * subscription whose coroutines wait a delay based on speed and distance before GoToLane tweens
 * the x position. Obstacle hits either cost life, pausing the chase in ResumeRunRoutine until a
 * clear spot behind the player is found, or, when invincible, destroy the obstacle. isActive and
 * isRunning together gate movement, and the catch animation layer weight grows as the gap shrinks.
 */
using System;
using System.Collections;
using SynoNix;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Expects an Animator on itself or a child and, optionally, a PursuerCrocoAttack on the same
/// object, whose CanKillPlayer decides whether body contact kills the player.
/// </summary>
public class Pursuer : MonoBehaviour
{
    [SerializeField] private bool mustRotatePursuerOnStart = true;
    [SerializeField] private float timeToReturnPursue = 5.0f;
    /// <summary>
    /// Used twice: StartPursuit divides it by the player's speed to get its start delay, and
    /// CanResumeRunAtPlayerPosition casts its safety rays from this far behind the player.
    /// </summary>
    [SerializeField] private float startRunOffSetZ = 5.0f;
    [SerializeField] private float distanceForNewRun = 5.0f;
    [SerializeField] private float changeLaneTime = 0.3f;
    [SerializeField] private float scaleInPursuit = 0.8f;
    [SerializeField] private bool canActivatePursuitMissionEvents = true;

    /// <summary>
    /// Window in seconds after a hit during which unforced ApplyDamage calls are ignored; the check
    /// is inclusive.
    /// </summary>
    [SerializeField] private float damagePreventionTime = 1.0f;
    [SerializeField] private float obstacleDestructionLifeSpan = 1.0f;
    [SerializeField] private BoxCollider modelCollider;
    [SerializeField] private BoxCollider jumpTrigger;
    [SerializeField] private BoxCollider startPursuitCollider;

    [Header("Catch")]
    [SerializeField] private bool canCatchPlayer = true;
    /// <summary>
    /// Gap in world units over which the Catch layer weight rises from 0 to 1; see the ratio
    /// computed at the end of Update.
    /// </summary>
    [SerializeField] private float distanceToStartTryCatch = 4.0f;
    /// <summary>
    /// Forward (z) gap below which Update drops the speed bonus and queues CatchPlayer after
    /// delayToCatch.
    /// </summary>
    [SerializeField] private float distanceToTryCatch = 1.0f;
    [SerializeField] private float delayToCatch = 0.5f;

    /// <summary>
    /// Used only when hasSameSpeedAsPlayer is set: the pursuer is locked this far behind the
    /// player's z.
    /// </summary>
    [SerializeField] private float playerOffsetZ = 3.0f;

    [Header("Obstacles")]
    [SerializeField] private Fx obstacleDestructionFxPrefab;
    [SerializeField] private bool isInvincible;
    [SerializeField] private Transform obstacleDestructionParent;

    [SerializeField] private Transform rightHandTransform;

    [Header("Speed")]
    [SerializeField] private bool hasSameSpeedAsPlayer = false;
    /// <summary>
    /// Fractions of the player's speed added on top of it while chasing; SetLife and ApplyDamage
    /// both cap the total at maxAddedSpeed.
    /// </summary>
    [SerializeField, Range(0f, 1f)] private float speedAddedAtStart = 0.2f;
    [SerializeField, Range(0f, 1f)] private float speedAddedByHit = 0.3f;
    [SerializeField, Range(0f, 1f)] private float speedAddedByDeath = 0.1f;
    [SerializeField, Range(0f, 1f)] private float maxAddedSpeed = 0.5f;
    /// <summary>
    /// Lower bound of the extra lane-change delay, reached when ratioPlayerDistance is 0 or below.
    /// </summary>
    [SerializeField] private float minTimeDistance;
    [Header("Dodge")]
    [SerializeField] private float maxTimeDistancePlayerSpeedMax = 0.2f;
    [SerializeField] private float maxTimeDistancePlayerSpeedMin = 0.5f;

    [Header("FX")]
    [SerializeField] private Fx hitFxPrefab;
    [SerializeField] private Fx dieFxPrefab;
    [SerializeField] private Fx startFxPrefab;
    [SerializeField] private float runningFxDelay;
    [SerializeField] private Fx runningFxPrefab;
    [SerializeField] private Fx catchPlayerFxPrefab;

    [Header("Camera")]
    [SerializeField] private FollowCamera.PursuitCameraSettings cameraSettings;

    private IntReactiveProperty life;
    private float addedSpeed = 0.0f;
    private BoolReactiveProperty isActive;
    private Animator animator;
    private IDisposable observerCurrentLane;
    /// <summary>
    /// Lane index whose x position is the index times LaneSize; Start sets it to 0 before any lane
    /// move.
    /// </summary>
    private int currentLane = -2;
    /// <summary>
    /// Separate from isActive: ResumeRunRoutine clears it while the pursuer is down but leaves
    /// isActive true.
    /// </summary>
    private bool isRunning;
    private Transform playerTransform;
    /// <summary>
    /// Set in Update; 1 at a gap of one unit, 0 at distanceToStartTryCatch plus one, negative
    /// beyond that.
    /// </summary>
    private float ratioPlayerDistance;
    private PursuerCrocoAttack pursuerAttack;
    /// <summary>
    /// Keeps Update from queueing more than one catch sequence; cleared by CatchPlayer and
    /// ApplyDamage.
    /// </summary>
    private bool isTryingToCatch;
    private Sequence sequenceToCatch;
    private Fx obstacleDestructionInstance;
    /// <summary>
    /// Counts down in Update while the destruction FX is visible; the FX is hidden at zero or
    /// below.
    /// </summary>
    private float obstacleDestructionTimer = 0.0f;
    private float lastDamagedTime = 0.0f;
    private Fx runningFxInstance;

    public IReadOnlyReactiveProperty<bool> IsActive { get { return isActive; } }
    public IReadOnlyReactiveProperty<int> Life { get { return life; } }
    public bool IsInvincible { get { return isInvincible; } }
    public bool CanActivatePursuitMissionEvents { get { return canActivatePursuitMissionEvents; } }
    public FollowCamera.PursuitCameraSettings CameraSettings { get { return cameraSettings; } }

    private void Awake()
    {
        isActive = new BoolReactiveProperty(false);
        life = new IntReactiveProperty();
        pursuerAttack = GetComponent<PursuerCrocoAttack>();

        // Each collider is optional; a missing start collider makes Start begin the pursuit at
        // once instead.
        if(startPursuitCollider != null)
        {
            startPursuitCollider.OnTriggerEnterAsObservable().Subscribe(OnStartPursuitTriggerEnter);
        }

        if (modelCollider != null)
        {
            modelCollider.OnTriggerEnterAsObservable().Subscribe(OnModelColliderTriggerEnter);
        }

        if (jumpTrigger != null)
        {
            jumpTrigger.OnTriggerEnterAsObservable().Subscribe(OnJumpTriggerEnter);
        }
    }

    private void Start()
    {
        playerTransform = MainPlayer.Instance.transform;

        animator = GetComponentInChildren<Animator>();

        // Stops movement and the running FX as soon as the player dies; AddTo ties the
        // subscription's lifetime to this object.
        MainPlayer.Instance.IsAlive.Where(is_alive => is_alive == false).Subscribe(is_alive =>
        {
            StopRunning();
        }).AddTo(this);

        currentLane = 0;

        if (startPursuitCollider == null)
        {
            StartCoroutine(StartPursuit());
        }

        // The destruction FX is created once, only for invincible pursuers, kept hidden, and
        // reused by OnModelColliderTriggerEnter and Update.
        if(isInvincible && obstacleDestructionFxPrefab != null && obstacleDestructionParent != null)
        {
            obstacleDestructionInstance = Instantiate(obstacleDestructionFxPrefab);
            obstacleDestructionInstance.transform.SetParent(obstacleDestructionParent, true, true, true);
            obstacleDestructionInstance.gameObject.SetActive(false);
        }
        GameManager.Instance.State.TakeUntilDestroy(this).Subscribe(OnGameStateUpdated);
    }

    private void Update()
    {
        // This countdown runs even when the pursuer is stopped, so the FX still hides after
        // obstacleDestructionLifeSpan.
        if (obstacleDestructionInstance != null && obstacleDestructionInstance.isActiveAndEnabled)
        {
            obstacleDestructionTimer -= Time.deltaTime;
            if(obstacleDestructionTimer <= 0.0f)
            {
                obstacleDestructionInstance.gameObject.SetActive(false);
            }
        }

        // Inactive or downed pursuers do not move and keep the catch pose fully off.
        if (isActive.Value == false || isRunning == false)
        {
            SetCatchLayerWeight(0.0f);
            return;
        }

        Vector3 position = transform.position;

        if (hasSameSpeedAsPlayer == true)
        {
            position.z = playerTransform.position.z - playerOffsetZ;
        }
        else
        {
            float currentSpeed = MainPlayer.Instance.Movement.Speed;

            // Inside distanceToTryCatch the pursuer runs at exactly the player's speed, so the gap
            // holds while the delayed CatchPlayer fires; isTryingToCatch allows one pending
            // sequence.
            if(MainPlayer.Instance.transform.position.z - transform.position.z < distanceToTryCatch)
            {
                if(isTryingToCatch == false)
                {
                    isTryingToCatch = true;
                    sequenceToCatch = DOTween.Sequence().AppendInterval(delayToCatch).AppendCallback(CatchPlayer);
                }
            }
            else
            {
                // Outside catch range it runs faster by the fraction addedSpeed, e.g. player speed
                // 10 with addedSpeed 0.3 gives 13.
                currentSpeed += currentSpeed * addedSpeed;
            }
            // Moves along the pursuer's own forward axis, not toward the player.
            position += transform.forward * Time.deltaTime * currentSpeed;
        }

        transform.position = position;
        // Example with distanceToStartTryCatch 4: a gap of 3 gives 1 - 2/4 = 0.5, a gap of 1 gives
        // 1, a gap of 5 gives 0, and larger gaps go negative; it is computed in both speed modes.
        ratioPlayerDistance = 1f - ((Vector3.Distance(transform.position, playerTransform.position) - 1.0f) / distanceToStartTryCatch);

        SetCatchLayerWeight(ratioPlayerDistance);
    }

    /// <summary>
    /// Returns the pursuer to its parent's position and stops lane following; isRunning and life
    /// are left as they are.
    /// </summary>
    public void Reset()
    {
        transform.position = transform.parent.position;
        isActive.Value = false;
        UnsubscribeChangeLane();
        currentLane = 0;
    }

    /// <summary>
    /// death_count raises the starting speed bonus: with defaults two deaths give 0.2 + 0.1 * 2 =
    /// 0.4, while four would give 0.6 and be capped at 0.5.
    /// </summary>
    public void SetLife(int pursuer_life, int death_count)
    {
        life.Value = pursuer_life;
        addedSpeed = Mathf.Min(speedAddedAtStart + speedAddedByDeath * death_count, maxAddedSpeed);
    }

    /// <summary>
    /// force skips the damagePreventionTime window but not invincibility.
    /// </summary>
    public void ApplyDamage(int damage, bool force = false)
    {
        if (isInvincible == true)
        {
            return;
        }

        if (force == false && Time.time - lastDamagedTime <= damagePreventionTime)
        {
            return;
        }

        if(canActivatePursuitMissionEvents)
        {
            MissionManager.Instance.TriggerEventMission(MissionEventType.PollyHit);
        }

        life.Value -= damage;
        // Each hit also speeds the pursuer up, e.g. 0.4 + 0.3 = 0.7, capped to 0.5 with default
        // values.
        addedSpeed += speedAddedByHit;
        addedSpeed = Mathf.Min(addedSpeed, maxAddedSpeed);

        // A hit cancels any pending catch, so the player cannot be caught while the pursuer is
        // down.
        isTryingToCatch = false;
        sequenceToCatch.Kill(false);

        lastDamagedTime = Time.time;

        // With life left the pursuer falls back and rejoins through ResumeRunRoutine; at zero or
        // below the death FX is left unparented and PursuerManager removes the pursuer.
        if (Life.Value > 0)
        {
            InstantiateFx(hitFxPrefab);
            StartCoroutine(ResumeRunRoutine());
        }
        else
        {
            InstantiateFx(dieFxPrefab, false);
            PursuerManager.Instance.RemovePursuer(false);
        }
    }

    /// <summary>
    /// Hides the destruction FX, plays the death state, stops running and ends lane following.
    /// </summary>
    public void Die()
    {
        if (obstacleDestructionInstance != null)
        {
            obstacleDestructionInstance.gameObject.SetActive(false);
        }

        animator.SetBool("IsDead", true);
        StopRunning();
        if(observerCurrentLane != null)
        {
            observerCurrentLane.Dispose();
        }

        if(IsInvincible == false)
        {
            Analytics.CustomEvent("EndPursuit");
        }

        // Prevent player to follow body after destroy
        if(MainPlayer.Instance.transform.parent == rightHandTransform)
        {
            MainPlayer.Instance.transform.SetParent(null);
        }
    }

    /// <summary>
    /// Called by PursuerCrocoAttack to freeze lane following during a charge and attack and to
    /// restore it afterwards.
    /// </summary>
    public void ToggleCanChangeLane(bool can_change_lane)
    {
        if (can_change_lane == true)
        {
            SubscribeChangeLane();
        }
        else
        {
            UnsubscribeChangeLane();
        }
    }

    /// <summary>
    /// Pauses the looping FX while the game is paused and resumes them when it is running or in
    /// pursuit; other states change nothing.
    /// </summary>
    private void OnGameStateUpdated(GameState state)
    {
        if (state == GameState.Paused)
        {
            if(runningFxInstance != null)
            {
                runningFxInstance.Pause();
            }

            if (obstacleDestructionInstance != null)
            {
                obstacleDestructionInstance.Pause();
            }
        }
        else if (state == GameState.Running || state == GameState.InPursuit)
        {
            if (runningFxInstance != null)
            {
                runningFxInstance.Play();
            }

            if (obstacleDestructionInstance != null)
            {
                obstacleDestructionInstance.Play();
            }
        }
    }

    /// <summary>
    /// Invoked by the DOTween sequence queued in Update after delayToCatch.
    /// </summary>
    private void CatchPlayer()
    {
        // A failed catch lets Update queue the next one.
        isTryingToCatch = false;
        // Only a successful kill ends the chase: running stops, scale goes back from
        // scaleInPursuit to 1, and the player is parented to the right hand so the catch animation
        // carries it.
        if(MainPlayer.Instance.TryKill(gameObject))
        {
            isRunning = false;
            transform.localScale = Vector3.one;

            Transform player_transform = MainPlayer.Instance.transform;
            player_transform.SetParent(rightHandTransform, true, true, false);

            FollowCamera.Instance.SwitchToFollow();

            MainPlayer.Instance.CaughtByPolly();

            animator.SetTrigger("CaughtPlayer");

            Analytics.CustomEvent("PollyCaughtPlayer");
            InstantiateFx(catchPlayerFxPrefab);
        }
    }

    /// <summary>
    /// With canCatchPlayer off this does nothing, leaving the Catch layer at whatever weight it
    /// already has.
    /// </summary>
    private void SetCatchLayerWeight(float weight)
    {
        if(canCatchPlayer == false)
        {
            return;
        }

        animator.SetLayerWeight(animator.GetLayerIndex("Catch"), weight);
    }

    private void OnJumpTriggerEnter(Collider collider)
    {
        // A jump over the pursuer counts only when mission events are enabled for it.
        if(collider.gameObject.tag == "Player" && canActivatePursuitMissionEvents)
        {
            MissionManager.Instance.TriggerEventMission(MissionEventType.JumpOverPolly);
        }
    }

    private void OnStartPursuitTriggerEnter(Collider collider)
    {
        // Needs the player tag, an inactive pursuer and the player's permission; isActive turns
        // true only after StartPursuit's delay.
        if (collider.tag == "Player" && isActive.Value == false && MainPlayer.Instance.CanStartPursuit())
        {
            StartCoroutine(StartPursuit());
        }
    }

    private void OnModelColliderTriggerEnter(Collider collider)
    {
        // Player contact kills only when there is no PursuerCrocoAttack or its lunge is in the
        // kill window, and this check runs even before the pursuit is active.
        if (collider.gameObject.tag == "Player")
        {
            if(pursuerAttack == null || pursuerAttack.CanKillPlayer == true)
            {
                if (MainPlayer.Instance.IsAlive.Value == true)
                {
                    MainPlayer.Instance.TryKill(gameObject);
                    return;
                }
            }
        }

        if(isActive.Value == false)
        {
            return;
        }

        // Obstacles matter only once the pursuit is active; invincible pursuers remove them,
        // others lose one life subject to the damage window.
        if (collider.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
        {
            if (isInvincible)
            {
				// Pooled obstacles go back to their pool at once; others are destroyed through
				// their Obstacle root.
				var pooledObj = collider.transform.GetComponentInParent<PooledObject> ();
				if (pooledObj != null) {
					pooledObj.ReturnToPool (0f);
				} else {
					Destroy (collider.transform.GetComponentInParent<Obstacle> ().gameObject);
				}
                if (obstacleDestructionInstance != null)
                {
                    obstacleDestructionInstance.gameObject.SetActive(true);
                    // Showing the FX again restarts its countdown, so each obstacle hit extends
                    // its display.
                    obstacleDestructionTimer = obstacleDestructionLifeSpan;
                }
            }
            else 
            {
                ApplyDamage(1);
            }
        }
    }

    /// <summary>
    /// Clears isActive but not isRunning; Update stops moving the pursuer because it needs both.
    /// </summary>
    private void StopRunning()
    {
        isActive.Value = false;

        animator.SetBool("IsRunning", false);

        if(runningFxInstance != null)
        {
            Destroy(runningFxInstance.gameObject);
        }
    }

    /// <summary>
    /// Ignored when already in that lane or while not running; the direction comes from comparing
    /// lane indices.
    /// </summary>
    private void GoToLane(int new_lane)
    {
        if (currentLane == new_lane || isRunning == false)
        {
            return;
        }

        bool is_right = currentLane < new_lane;

        RaycastHit hit;
        // A 2-unit sideways ray from one unit up cancels the move if anything is beside the
        // pursuer; currentLane stays unchanged, so a later lane event can retry.
        if (Physics.Raycast(transform.position + Vector3.up, is_right == true ? Vector3.right : Vector3.left, out hit, 2.0f))
        {
            return;
        }

        // DOKill cancels an unfinished lane tween before the new one; lane 0 maps to x 0, and lane
        // 1 with LaneSize 2 maps to x 2.
        transform.DOKill();
        transform.DOMoveX(new_lane * OptionsManager.Instance.Data.LaneSize, changeLaneTime).SetEase(Ease.OutQuart);

        ChangeLaneAnimation(is_right);

        currentLane = new_lane;
    }

    /// <summary>
    /// Virtual so subclasses can play other dash animations.
    /// </summary>
    protected virtual void ChangeLaneAnimation(bool is_right)
    {
        if (is_right == true)
        {
            animator.SetTrigger("DashRight");
        }
        else
        {
            animator.SetTrigger("DashLeft");
        }
    }

    /// <summary>
    /// Checks the spot startRunOffSetZ behind the player: a 5-unit forward ray from one unit up and
    /// a 5-unit downward ray from five units up must each hit nothing or something not tagged
    /// obstacle.
    /// </summary>
    private bool CanResumeRunAtPlayerPosition()
    {
        bool lane_is_safe = false;
        bool above_is_safe = false;

        RaycastHit hit;
        if (Physics.Raycast(playerTransform.position - playerTransform.forward * startRunOffSetZ + Vector3.up, playerTransform.forward, out hit, 5.0f))
        {
            if (hit.transform.tag != "obstacle")
            {
                lane_is_safe = true;
            }
        }
        else
        {
            lane_is_safe = true;
        }

        if (Physics.Raycast(playerTransform.position - playerTransform.forward * startRunOffSetZ + Vector3.up * 5.0f, Vector3.down, out hit, 5.0f))
        {
            if (hit.transform.tag != "obstacle")
            {
                above_is_safe = true;
            }
        }
        else
        {
            above_is_safe = true;
        }

        return lane_is_safe && above_is_safe;
    }

    private IEnumerator StartPursuit()
    {
        // The jump trigger is switched off here and is not turned back on in this class.
        if(jumpTrigger != null)
        {
            jumpTrigger.gameObject.SetActive(false);
        }
        // Time for the player to cover startRunOffSetZ, e.g. 5 units at speed 10 gives 0.5 s; both
        // the model's turn and the wait below use it.
        float time_to_go = startRunOffSetZ / MainPlayer.Instance.Movement.Speed;
        if (mustRotatePursuerOnStart == true)
        {
            // The model turns in two 90-degree steps, each taking half of time_to_go and ending
            // 180 degrees from where it began; the direction depends on which side the player is
            // on.
            bool is_left = MainPlayer.Instance.transform.position.x < transform.position.x;

            float rotateDegree = 90.0f;

            if (is_left == false)
            {
                rotateDegree = -90.0f;
            }
            Sequence rotate_sequence = DOTween.Sequence();
            rotate_sequence.Append(animator.transform.DOLocalRotate(animator.transform.localEulerAngles + Vector3.up * rotateDegree, time_to_go / 2.0f).SetEase(Ease.Linear));
            rotate_sequence.Append(animator.transform.DOLocalRotate(animator.transform.localEulerAngles + Vector3.up * rotateDegree * 2.0f, time_to_go / 2.0f).SetEase(Ease.Linear));
            rotate_sequence.Play();
        }


        yield return new WaitForSeconds(time_to_go);

        // If the player cannot be chased now, the pursuer waits half a second and removes itself
        // without ever becoming active.
        if (MainPlayer.Instance.Movement.CanBeInPursuit() == false)
        {
            yield return new WaitForSeconds(0.5f);
            UnsubscribeChangeLane();
            PursuerManager.Instance.RemovePursuer(false);
            yield break;
        }

        InstantiateFx(startFxPrefab);

        isActive.Value = true;
        transform.localScale = Vector3.one * scaleInPursuit;

        GoToLane(MainPlayer.Instance.Movement.CurrentLane.Value);

        // A ReactiveProperty pushes its current value on subscription, so this also queues a
        // ChangeLaneRoutine toward the player's present lane.
        SubscribeChangeLane();

        animator.SetBool("IsRunning", true);

        // isRunning is set after the lane calls above; GoToLane returns early while it is false.
        isRunning = true;

        if(IsInvincible == false)
        {
            Analytics.CustomEvent("StartPursuit");
        }

        // The running FX appears runningFxDelay seconds after the pursuit starts; StopRunning
        // destroys it.
        if (runningFxDelay > 0.0f)
        {
            yield return new WaitForSeconds(runningFxDelay);
        }

        runningFxInstance = InstantiateFx(runningFxPrefab);
    }

    /// <summary>
    /// isActive stays true through the pause; isRunning false stops Update from moving the pursuer,
    /// and the disabled collider stops contact kills and obstacle hits.
    /// </summary>
    private IEnumerator ResumeRunRoutine()
    {
        UnsubscribeChangeLane();

        isRunning = false;
        modelCollider.enabled = false;
        animator.SetBool("IsDead", true);

        yield return new WaitForSeconds(timeToReturnPursue);

        // Polls once per frame until CanResumeRunAtPlayerPosition reports a clear spot.
        while (CanResumeRunAtPlayerPosition() == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // Rejoins distanceForNewRun behind the player on z.
        transform.SetZ(MainPlayer.Instance.transform.position.z - distanceForNewRun);

        modelCollider.enabled = true;
        modelCollider.isTrigger = true;

        isRunning = true;

        animator.SetBool("IsDead", false);

        SubscribeChangeLane();
    }

    /// <summary>
    /// Each player lane change starts its own copy, so several can be pending, and they apply in
    /// the order their delays end.
    /// </summary>
    private IEnumerator ChangeLaneRoutine(int lane)
    {
        // Inactive pursuers wait one frame and drop the change.
        if (isActive.Value == false)
        {
            yield return null;
            yield break;
        }

        float player_speed_ratio = MainPlayer.Instance.Movement.RatioSpeed;
        // Faster players move the upper delay bound toward maxTimeDistancePlayerSpeedMax;
        // Mathf.Lerp clamps both ratios to 0..1.
        float max_time_distance = Mathf.Lerp(maxTimeDistancePlayerSpeedMin, maxTimeDistancePlayerSpeedMax, player_speed_ratio);
        float time_to_move = Mathf.Lerp(minTimeDistance, max_time_distance, ratioPlayerDistance);
        // Time to cover the current gap plus a reaction time. Example: RatioSpeed 0.5 gives a max
        // of 0.35; ratioPlayerDistance 0.5 with minTimeDistance 0 gives 0.175; a gap of 6 at speed
        // 10 plus addedSpeed 0.2 gives 6 / 10.2 ≈ 0.59, so about 0.76 s.
        float delay = Vector3.Distance(transform.position, MainPlayer.Instance.transform.position) / (MainPlayer.Instance.Movement.Speed + addedSpeed) + time_to_move;

        yield return new WaitForSeconds(delay);

        GoToLane(lane);
    }

    /// <summary>
    /// Keeps at most one subscription.
    /// </summary>
    private void SubscribeChangeLane()
    {
        if (observerCurrentLane != null)
        {
            return;
        }

        observerCurrentLane = MainPlayer.Instance.Movement.CurrentLane.Subscribe(x =>
        {
            StartCoroutine(ChangeLaneRoutine(x));
        });
    }

    /// <summary>
    /// Disposing stops new lane events; ChangeLaneRoutine coroutines already started still run and
    /// can call GoToLane.
    /// </summary>
    private void UnsubscribeChangeLane()
    {
        if (observerCurrentLane == null)
        {
            return;
        }

        observerCurrentLane.Dispose();
        observerCurrentLane = null;
    }

    /// <summary>
    /// Returns null for a missing prefab; attached FX follow the pursuer and are destroyed with it.
    /// </summary>
    private Fx InstantiateFx(Fx fx_prefab, bool attach_to_pursuer = true)
    {
        if (fx_prefab != null)
        {
            Fx fx = Instantiate(fx_prefab);

            if (attach_to_pursuer == true)
            {
                fx.transform.SetParent(transform, true, true, false);
            }

            return fx;
        }

        return null;
    }
}
