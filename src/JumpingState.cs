/*
 * Runs a jump as a closed-form arc: Enter records the start time and position, and each frame z
 * and y are computed from elapsed time, speed, jump force and gravity rather than integrated. Once
 * y starts to drop, a raycast toward the predicted landing point and the level's floor height
 * decide when the jump lands by setting needsToChangeState. PostUpdatePosition then switches to
 * running, jumping or sliding, following the last input recorded during the jump. A down press
 * turns the jump into a dive: it zeroes the upward force, restarts the arc from the current
 * position and raises gravity.
 */
using SynoNix;
using UnityEngine;

public class JumpingState : RunningState
{
    [SerializeField]
    AudioClip jumpAudio;
    [SerializeField]
    float cancelJumpFallingSpeedMultiplier = 2.0f;
    [SerializeField]
    float gravityMultiplier = 2;
    [SerializeField]
    float jumpForce = 10.0f;
    [SerializeField]
    float collisionChangeStateThreshold = 0.2f;
    
    Vector3 landingPosition;

    enum EndJumpState
    {
        Running,
        Jumping,
        Sliding
    }

    float previousFrameY;
    float startTime;
    Vector3 initialPosition;
    float usedJumpForce;
    EndJumpState endJumpState;
    bool isFalling = false;
    bool isDiving = false;
    bool hasUpdatedAnimator = false;
    //True if the computed position will make the player change state
    bool needsToChangeState = false;

    #region Player state overridde
    public override bool IsGrounded
    {
        get
        {
            return false;
        }
    }

    public override void Enter()
    {
        startTime = Time.time;
        initialPosition = mainPlayer.transform.position;
        endJumpState = EndJumpState.Running;
        // Starting at float.MinValue means the first frame can never count as falling.
        previousFrameY = float.MinValue;
        isFalling = false;
        isDiving = false;
        usedJumpForce = jumpForce;
        // Flight time is 2v/g, and landing distance is that time times the speed. For example,
        // jumpForce 10 with gravity 9.81 × 2 = 19.62 gives about 1.02 s, so 10.2 units ahead at
        // speed 10. isDiving must already be false here because GetGravity reads it.
        landingPosition = initialPosition + Vector3.forward * 2.0f * movement.Speed * usedJumpForce / GetGravity();
        hasUpdatedAnimator = false;
        needsToChangeState = false;

        MissionManager.Instance.TriggerEventMission(MissionEventType.InputJump, false);
        mainPlayer.PlaySound(jumpAudio, 1.0f, false);
    }
    
    public override void Exit()
    {
        animator.SetBool("IsJumping", false);
    }

    public override void HandleCollisionEnter(Collision collision)
    {
        // Only layer 8 contacts are handled. The first contact with a sideways or frontal normal
        // decides the outcome, and floor contacts are not acted on here.
        if (collision.collider.gameObject.layer == 8)
        {
            foreach (var closest_contact in collision.contacts)
            {
                if (Mathf.Abs(closest_contact.normal.x) > 0.1f)
                {
                    // A sideways hit cancels the lane switch and sends the player back to the
                    // previous lane.
                    CancelDash(collision);
                    collision.transform.GetComponentInParent<Obstacle>().CollideOnTheSide(closest_contact.point);
                    break;
                }
                else if (Mathf.Abs(closest_contact.normal.z) > 0.1f)
                {
                    // The obstacle's front reaction runs only when TryKill reports success.
                    if (mainPlayer.TryKill(closest_contact.otherCollider.gameObject))
                    {
                        collision.transform.GetComponentInParent<Obstacle>().CollideOnTheFront(closest_contact.point);
                    }
                    break;
                }
            }
        }
    }
    #endregion

    #region Input actions
    protected override void DownAction()
    {
        // The dive can only start once per jump, so later down presses do nothing.
        if (endJumpState != EndJumpState.Sliding)
        {
            endJumpState = EndJumpState.Sliding;
            isDiving = true;
            animator.SetBool("IsCrouching", true);
            animator.SetBool("IsJumping", false);
            // Restarting the clock, together with zero jump force, makes the arc a pure fall from
            // the current position.
            startTime = Time.time;
             
            usedJumpForce = 0;
            //We need to recalculate the landing position
            float movingTimeBeforeCollision = Mathf.Sqrt(2 * mainPlayer.transform.position.y / GetGravity());
            float movementBeforeCollision = movement.Speed * movingTimeBeforeCollision;

            landingPosition.z = mainPlayer.MovingTransform.position.z + movementBeforeCollision;
            initialPosition = mainPlayer.MovingTransform.position;
        }
    }

    protected override void UpAction()
    {
        // Only records the wish to jump again; it takes effect when the player lands. A dive keeps
        // falling at its own gravity.
        endJumpState = EndJumpState.Jumping;
    }
    #endregion

    #region Running state overridde
    protected override void PreUpdatePosition()
    {
        // IsJumping is set on the first position update, not in Enter, and only once per jump.
        if (hasUpdatedAnimator == false)
        {
            animator.SetBool("IsJumping", true);
            hasUpdatedAnimator = true;
        }
    }

    protected override void PostUpdatePosition()
    {
        if (needsToChangeState)
        {
            switch(endJumpState)
            {
                case EndJumpState.Jumping:
                    // Entering the jumping state again chains a new jump after landing.
                    movement.GoToJumpingState();
                    break;
                case EndJumpState.Running:
                    movement.GoToRunningState();
                    break;
                case EndJumpState.Sliding:
                    movement.GoToSlidingState();
                    break;
            }
        }
    }
    protected override Vector3 ComputeFuturePosition()
    {
        float currentTime = Time.time - startTime;
        float computed_future_z_pos = initialPosition.z + movement.Speed * (currentTime);
        // y = y0 + v·t − ½·g·t². For example, v 10, g 19.62 and t 0.5 give 5 − 2.45, so 2.55 above
        // the start.
        float computed_future_y_pos = initialPosition.y + usedJumpForce * currentTime - 0.5f * GetGravity() * (currentTime * currentTime);

        isFalling = previousFrameY > computed_future_y_pos;
        needsToChangeState = false;

        //If we are falling, we need to check if we are going to hit something, in that case, we change anyway our future position
        if (isFalling)
        {
            RaycastHit hit;
            Vector3 raycast_origin = mainPlayer.transform.position;
            Vector3 raycast_direction = landingPosition - raycast_origin;
            raycast_direction.Normalize();
            // The ray aims from the current position at the predicted landing point, with no
            // length limit, and trigger hits are ignored.
            if (Physics.Raycast(raycast_origin, raycast_direction, out hit) && !hit.collider.isTrigger)
            {
                // The jump lands if the arc would pass below the hit point, or if the hit is
                // closer than collisionChangeStateThreshold. y snaps to the hit.
                if (computed_future_y_pos < hit.point.y || hit.distance < collisionChangeStateThreshold)
                {
                    //We hit the floor, we need to change state
                    needsToChangeState = true;
                    computed_future_y_pos = hit.point.y;
                }
            }

            //We reach the expected height, we need to change state
            if (computed_future_y_pos < mainPlayer.Movement.CurrentMovementLevelData.PositionY)
            {
                computed_future_y_pos = mainPlayer.Movement.CurrentMovementLevelData.PositionY;
                needsToChangeState = true;
            }



        }
        // The clamped y is stored so the next frame's falling test compares against where the
        // player was actually placed.
        previousFrameY = computed_future_y_pos;
        // x is left as it is, because lane tweens move x on their own.
        return new Vector3(mainPlayer.MovingTransform.position.x, computed_future_y_pos, computed_future_z_pos);
    }

    protected override void ChangeLane(bool is_right)
    {
        // Keeps the landing raycast aimed at the new lane. The lane value has already been updated
        // when RunningState calls this.
        landingPosition.x = movement.CurrentLane.Value * OptionsManager.Instance.Data.LaneSize;
    }
    #endregion

    #region Private functions
    private float GetGravity()
    {
        // Turns the usually negative Physics.gravity.y into a positive magnitude. For example,
        // -9.81 with multiplier 2 gives 19.62.
        float result = - (Physics.gravity.y * gravityMultiplier);
        //Make the player faster if he is falling with the jump button
        if(isDiving)
        {
            result *= cancelJumpFallingSpeedMultiplier;
        }
        return result;
    }
    #endregion
}
