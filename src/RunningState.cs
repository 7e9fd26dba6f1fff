/*
 * Default three-lane running that the jumping, sliding and gyro states build on. Each frame,
 * StateUpdate moves forward, checks for an obstacle ahead and a death floor below, then acts on at
 * most one input. Lane moves update PlayerMovement's lane index, tween x with DOTween and swing
 * the mesh with a rotation sequence, while isChangingLane pauses death-floor checks. Side
 * collisions call CancelDash to return to the previous lane, and CheckBonusDodge awards near-miss
 * score when an input avoids an obstacle just ahead.
 */
using SynoNix;
using UnityEngine;
using DG.Tweening;
using UniRx;

public class RunningState : PlayerState
{
    [Header("Audio")]
    [SerializeField]
    AudioClip changeLaneAudio;
    [SerializeField]
    AudioClip runningAudioClip;
    [SerializeField]
    float meshOrientationInExtremity = 5.0f;
    [SerializeField]
    float deathFloorRaycastOffsetZ = -0.2f;

    //Is the player grounded
    protected bool isGrounded;

    [Header("LaneSwitch")]
    //Time to switch lane
    [SerializeField] 
    float laneChangeTime = 0.5f;
    [SerializeField, Tooltip("At max speed, by how much do we multiply the lane switch time? Value is lerped between min and max speed")]
    float laneChangeTimeMultiplierMaxSpeed = 0.5f;
    [SerializeField]
    float changeLaneRotationMax = 40;
    [SerializeField]
    float meshRotationStartMultiplier = 0.2f;
    [SerializeField]
    float meshRotationEndMultiplier = 0.4f;
    
    [Header("Near miss")]
    [SerializeField]
    float nearMissYOffset = 1;
    [SerializeField]
    float runningSoundVolume = 0.8f;

    Sequence changeLaneRotationSequence;
    bool isChangingLane = false;

    #region Player state functions
    public override bool IsGrounded
    {
        get
        {
            return isGrounded;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // base.Awake must run first because movement is cached there. StateSpeed then has a value
        // before the first update.
        StateSpeed = movement.MinSpeed;
    }

    public override void Enter()
    {
        animator.SetFloat("Speed", 10);
        animator.SetBool("IsJumping", false);
        animator.SetBool("IsCrouching", false);
        animator.SetBool("IsGrounded", true);
        isGrounded = true;

        // Snaps y to the current level's height on every entry.
        mainPlayer.MovingTransform.SetY(mainPlayer.Movement.CurrentMovementLevelData.PositionY);

        PlayRunningSound();
    }

    public override void StateUpdate()
    {
        UpdatePosition();
        CheckObstacleOnFront();

        CheckDeathFloor();

        // The else-if chain handles one input per frame, checking left, right, down, then up.
        if (input.CurrentInputData.InputLeft)
        {
            LeftAction();
        }
        else if (input.CurrentInputData.InputRight)
        {
            RightAction();
        }
        else if (input.CurrentInputData.InputDown)
        {
            DownAction();
        }
        else if (input.CurrentInputData.InputUp)
        {
            UpAction();
        }
    }

    public override void Exit()
    { }

    public override void HandleCollisionEnter(Collision collision)
    {
        // Only layer 8 is handled. Contacts are tested in order, and the first matching branch
        // breaks the loop.
        if (collision.collider.gameObject.layer == 8)
        {
            foreach (var closest_contact in collision.contacts)
            {
                // A contact normal with a clear x component is a side hit, so the lane switch is
                // reverted.
                if (Mathf.Abs(closest_contact.normal.x) > 0.1f)
                {
                    CancelDash(collision);
                    collision.transform.GetComponentInParent<Obstacle>().CollideOnTheSide(closest_contact.point);
                    break;
                }
                else if (Mathf.Abs(closest_contact.normal.z) > 0.1f)
                {
                    if (mainPlayer.TryKill(closest_contact.otherCollider.gameObject))
                    {
                        collision.transform.GetComponentInParent<Obstacle>().CollideOnTheFront(closest_contact.point);
                    }
                    break;
                }
                else if(closest_contact.normal.y > 0.5f)// we hit a floor
                {
                    movement.GoToRunningState();
                    break;
                }
                else if (Mathf.Abs(closest_contact.normal.x) > closest_contact.normal.z)// side
                {
                    collision.transform.GetComponentInParent<Obstacle>().CollideOnTheSide(closest_contact.point);
                    CancelDash(collision);
                    break;
                }
                else if (closest_contact.normal.y < closest_contact.normal.z)// dash into a floor
                {
                    continue;
                }
            }
        }
    }

    public override void HandleTriggerEnter(Collider collider)
    {
    }

    public override void HandleTriggerLeave(Collider collider)
    {
    }

    public override void HandleTriggerStay(Collider collider)
    {
    }
    #endregion
    #region change state function
    protected override Vector3 ComputeFuturePosition()
    {
        Vector3 computed_future_position = mainPlayer.MovingTransform.position;
        Vector3 direction = Vector3.forward;
        computed_future_position = computed_future_position + direction * Time.deltaTime * movement.Speed;
        // The level's PositionY is a lower bound; a y already above it is kept.
        computed_future_position.y = Mathf.Max(mainPlayer.Movement.CurrentMovementLevelData.PositionY, computed_future_position.y);
        return computed_future_position;
    }
    #endregion

    #region Virtual functions
    protected virtual void LeftAction()
    {
        if(CanDoLeftAction())
        {
            // Lane -1 is the leftmost; a left press there moves nothing and keeps PreviousLane.
            if (movement.CurrentLane.Value != -1)
            {
                // PreviousLane is saved before the change so CancelDash can restore it.
                movement.PreviousLane = movement.CurrentLane.Value;
                movement.CurrentLane.Value--;
                // ChangeLane runs after the index update so overrides such as the jump's landing-x
                // update read the new lane.
                ChangeLane(false);
                RotateMesh(false);
                GoToCurrentLane();

                MissionManager.Instance.TriggerEventMission(MissionEventType.InputLeft, false);
            }
        }
    }

    protected virtual void RightAction()
    {
        if(CanDoRightAction())
        {
            // Lane 1 is the rightmost, so a right press there does nothing.
            if (movement.CurrentLane.Value != 1)
            {
                movement.PreviousLane = movement.CurrentLane.Value;
                movement.CurrentLane.Value++;
                ChangeLane(true);
                RotateMesh(true);
                GoToCurrentLane();

                MissionManager.Instance.TriggerEventMission(MissionEventType.InputRight, false);
            }
        }
    }

    protected virtual void RotateMesh(bool is_right)
    {
        float forwardedOrientation = 1.0f;
        if (!is_right)
        {
            forwardedOrientation = -1.0f;
        }

        // A trolley can take over the lane-change mesh rotation.
        if (mainPlayer.IsInTrolley && mainPlayer.Trolley.HandlesChangeLaneMeshRotation)
        {
            mainPlayer.Trolley.ChangeLaneMeshRotation(is_right);
        }
        else
        {
            // Killing the previous sequence keeps rapid presses from stacking rotations.
            changeLaneRotationSequence.Kill();
            // Two phases: a yaw of ±changeLaneRotationMax over meshRotationStartMultiplier of the
            // switch time, then settling to −meshOrientationInExtremity × lane over
            // meshRotationEndMultiplier of it. With 5, lane 1 ends at −5 degrees and lane 0 at 0.
            // With a 0.5 s switch, the phases take 0.1 s and 0.2 s.
            changeLaneRotationSequence = DOTween.Sequence().
                Append(
                    mainPlayer.MovingTransform.DORotate(new Vector3(0, changeLaneRotationMax * forwardedOrientation, 0), GetLaneSwitchTime() * meshRotationStartMultiplier, RotateMode.Fast).
                    SetEase(Ease.InQuart)).
                Append(
                    mainPlayer.MovingTransform.DORotate(new Vector3(0, meshOrientationInExtremity * -1 * movement.CurrentLane.Value, 0), GetLaneSwitchTime() * meshRotationEndMultiplier, RotateMode.Fast).
                    SetEase(Ease.OutQuart)
                ).
                Play();
        }
    }

    protected virtual void ChangeLane(bool is_right)
    {
        if(is_right )
        {
            animator.SetFloat("Direction", 1);
        }
        else
        {
            animator.SetFloat("Direction", -1);
        }
        // The animation speed is the inverse of the switch-time multiplier, so a lerped 0.5 plays
        // it twice as fast.
        animator.SetFloat("ChangeLaneSpeed", 1.0f / movement.GetLerpedValueBySpeedRatio(laneChangeTimeMultiplierMaxSpeed));
        // Restarts the "Running" state on layer 0 from its beginning.
        animator.Play("Running", 0, 0);
        mainPlayer.PlaySound(changeLaneAudio, 1.0f, false);
    }

    protected virtual void DownAction()
    {
        if (CanDoDownAction())
        {
            // The near-miss check runs before the state changes, while the player is still in the
            // running pose.
            CheckBonusDodge();
            animator.SetBool("IsGrounded", true);

            movement.GoToSlidingState();
        }
    }

    protected virtual void UpAction()
    {
        if (CanDoUpAction())
        {
            CheckBonusDodge();
            movement.GoToJumpingState();
        }
    }
    #endregion

    #region Functions
    protected virtual bool CanDoLeftAction()
    {
        return true;
    }

    protected virtual bool CanDoRightAction()
    {
        return true;
    }

    protected virtual bool CanDoUpAction()
    {
        // Jumping needs the player grounded, and when in a trolley, the trolley must allow it.
        return isGrounded && (!mainPlayer.IsInTrolley || mainPlayer.Trolley.EnableUpAction);
    }

    protected virtual bool CanDoDownAction()
    {
        return !mainPlayer.IsInTrolley || mainPlayer.Trolley.EnableDownAction;
    }

    protected void GoToCurrentLane()
    {
        // A near miss is checked on every lane move, including the move back in CancelDash.
        CheckBonusDodge();
       // If x already matches the lane exactly, no tween starts and isChangingLane stays as it
       // was.
       if(mainPlayer.MovingTransform.localPosition.x != movement.CurrentLane.Value * OptionsManager.Instance.Data.LaneSize)
       {
            isChangingLane = true;
            changeLaneTweener.Kill();
            float final_x = movement.CurrentLane.Value * OptionsManager.Instance.Data.LaneSize;

            Vector3 destination_point;
            destination_point = new Vector3();
            destination_point.x = final_x;
            destination_point.y = mainPlayer.MovingTransform.position.y;
            // Predicts where the switch ends: the current z plus speed times switch time.
            destination_point.z = mainPlayer.MovingTransform.position.z + mainPlayer.Movement.Speed * GetLaneSwitchTime();
            if (HitsDeathFloorAt(destination_point) != null)
            {
                // A death floor at the destination deactivates input, but the tween still runs.
                mainPlayer.Input.Deactivate();
            }
            
            // OnComplete resets the animator, clears isChangingLane and restarts the running
            // sound. A killed tween skips it, which is why CancelDash clears the flag itself.
            changeLaneTweener = mainPlayer.MovingTransform.DOMoveX(final_x, GetLaneSwitchTime()).SetEase(Ease.OutCubic).OnComplete(()=> 
            {
                animator.SetFloat("ChangeLaneSpeed", 1.0f);
                animator.SetFloat("Direction", 0);
                isChangingLane = false;
                PlayRunningSound();
            });
        }
    }

    protected void CancelDash(Collision collision)
    {
        //the player make a lane switch and collide a obstacle in front or side
        //we reset the player postion 
        isChangingLane = false;
        if (collision.gameObject.GetComponent<MovingObstacleFront>())
        {
            MissionManager.Instance.TriggerEventMission(MissionEventType.BumpOnMovingObstacle);
        }

        changeLaneTweener.Kill();
        // GoToCurrentLane then tweens back toward the restored lane.
        movement.CurrentLane.Value = movement.PreviousLane;
        GoToCurrentLane();
    }

    protected void CheckBonusDodge()
    {
        RaycastHit hitInfo;
        // The mask is built from the layer named "Obstacle", so only that layer counts for near
        // misses.
        LayerMask obstacle_layer_mask = 1 << LayerMask.NameToLayer("Obstacle");
        Debug.DrawRay(transform.position + Vector3.up * nearMissYOffset, Vector3.forward * movement.BonusDodgeDistance, Color.red, 2);
        // With no obstacle within BonusDodgeDistance straight ahead, there is nothing to dodge.
        if(Physics.Raycast(transform.position + Vector3.up * nearMissYOffset, Vector3.forward, out hitInfo, movement.BonusDodgeDistance, obstacle_layer_mask))
        {
            MissionEventType event_type = MissionEventType.InputJump;
            Vector3 origin;
            origin = transform.position + Vector3.up * nearMissYOffset;
            // The slide stays in the lane, under the obstacle. If no input is held, origin stays on
            // the ray that found the obstacle, so there is no bonus.
            if (input.CurrentInputData.InputLeft)
            {
                // Left and right probes start half a unit up and one lane width to the side.
                origin = transform.position + Vector3.up / 2 - Vector3.right * OptionsManager.Instance.Data.LaneSize;
                event_type = MissionEventType.InputLeft;
            }
            else if (input.CurrentInputData.InputDown)
            {
                origin = transform.position + Vector3.up / 10;
                event_type = MissionEventType.InputSlide;
            }
            else if (input.CurrentInputData.InputRight)
            {
                origin = transform.position + Vector3.up / 2 + Vector3.right * OptionsManager.Instance.Data.LaneSize;
                event_type = MissionEventType.InputRight;
            }
            else if (input.CurrentInputData.InputUp)
            {
                // The jump probe starts 1.5 units up, above the first ray.
                origin = transform.position + Vector3.up * 1.5f;
                event_type = MissionEventType.InputJump;
            }
            // The bonus is given only when the ray from the dodge position is clear.
            if (!Physics.Raycast(origin, Vector3.forward, movement.BonusDodgeDistance, obstacle_layer_mask))
            {
                // Only ScoreManager is null-checked, and the mission events sit inside the same
                // check.
                if (ScoreManager.Instance != null)
                {
                    MissionManager.Instance.TriggerEventMission(event_type, true);
                    MissionManager.Instance.TriggerEventMission(MissionEventType.DodgeBarely);
                    ScoreManager.Instance.AddScore(movement.ScoreByDodge);
                    movement.CallNextNearMiss();
                }
            }
        }
    }

    private void PlayRunningSound()
    {
        mainPlayer.PlaySound(runningAudioClip, runningSoundVolume, true);
    }

    private void CheckDeathFloor()
    {
        // Skipped during a lane tween. GoToCurrentLane checks the destination instead.
        if (isChangingLane)
        {
            return;
        }

        // The ray starts 0.1 up, and with deathFloorRaycastOffsetZ at -0.2 it starts slightly
        // behind the player.
        var result = HitsDeathFloorAt(mainPlayer.MovingTransform.position + Vector3.up * 0.1f + Vector3.forward * deathFloorRaycastOffsetZ);
        if (result != null)
        {
            MainPlayer.Instance.TryKill(result);
        }
    }

    GameObject HitsDeathFloorAt(Vector3 raycast_start)
    {
        RaycastHit hitInfo;
        // Looks 0.5 units down. Only a trigger tagged "DeathFloor" is returned; anything else
        // gives null.
        if (Physics.Raycast(raycast_start, Vector3.down, out hitInfo, 0.5f))
        {
            if (hitInfo.collider.isTrigger)
            {
                if (hitInfo.transform.tag == "DeathFloor")
                {
                    return hitInfo.transform.gameObject;
                }
            }
        }

        return null;
    }

    float GetLaneSwitchTime()
    {
        // The base time is scaled by a value lerped on the speed ratio, for example 0.5 × 0.5 =
        // 0.25 s.
        return laneChangeTime * movement.GetLerpedValueBySpeedRatio(laneChangeTimeMultiplierMaxSpeed);
    }
    #endregion
}
