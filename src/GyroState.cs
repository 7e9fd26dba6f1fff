/*
 * Makes the player steer by tilting the device: while a gyroscope or accelerometer is usable, x
 * follows the tilt continuously instead of snapping between lanes, and the moving transform rolls
 * toward the side it moves to. Enter turns the gyroscope on and puts the moving transform at y 0,
 * and Exit turns it off. Each frame goes through the shared UpdatePosition pipeline, which calls
 * this class's ComputeFuturePosition. With neither sensor usable, both StateUpdate and
 * ComputeFuturePosition fall back to RunningState. Up and down actions are refused, and the
 * lane-change animation and sound are skipped.
 */
using SynoNix;
using UnityEngine;

public class GyroState : RunningState
{
    [SerializeField]
    float maxTiltAngle = 30f;
    [SerializeField]
    float trolleyTiltForce = 10;
    [SerializeField]
    float trolleyTiltSpeed = 10;
    [SerializeField]
    float horizontalSpeed = 5;
    [SerializeField]
    float accelerometerMaxRange = 0.5f;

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
        mainPlayer.Input.ToggleGyroscope(true);
        mainPlayer.MovingTransform.SetY(0);
    }

    public override void Exit()
    {
        mainPlayer.Input.ToggleGyroscope(false);
    }

    public override void StateUpdate()
    {
        // Either sensor is enough to take the tilt path; ComputeFuturePosition prefers the
        // gyroscope when both are usable.
        if (mainPlayer.Input.GyroHelper.CanUseGyroscope || mainPlayer.Input.GyroHelper.CanUseAccelerometer)
        {
            UpdatePosition();
        }
        else
        {
            base.StateUpdate();
        }
    }
    
    protected override bool CanDoDownAction()
    {
        return false;
    }

    protected override bool CanDoUpAction()
    {
        return false;
    }

    protected override void ChangeLane(bool is_right)
    { }

    protected override Vector3 ComputeFuturePosition()
    {
        // This check is needed even though StateUpdate already tests the sensors, because
        // base.StateUpdate calls UpdatePosition, which dispatches back to this override.
        if (!mainPlayer.Input.GyroHelper.CanUseGyroscope && !mainPlayer.Input.GyroHelper.CanUseAccelerometer)
        {
            return base.ComputeFuturePosition();
        }

        Vector3 computed_future_position = mainPlayer.MovingTransform.position;
        Vector3 direction = Vector3.forward;
        var original_x = computed_future_position.x;
        // Forward motion matches plain running, for example speed 10 at a 0.02 s frame gives 0.2
        // units of z.
        computed_future_position = computed_future_position + direction * Time.deltaTime * movement.Speed;

        float final_x_position = 0;
        float laneSize = OptionsManager.Instance.Data.LaneSize;
        
        //gyroscope
        if (mainPlayer.Input.GyroHelper.CanUseGyroscope)
        {
            float z_angle = mainPlayer.Input.CurrentInputData.GyroscopeRotation.z;
            float compute_angle = z_angle;
            // The Euler z angle comes as 0 to 360, so values above 180 are folded to negatives,
            // for example 350 becomes -10.
            if (compute_angle > 180)
            {
                compute_angle -= 360;
            }
            compute_angle = Mathf.Clamp(compute_angle, -maxTiltAngle, maxTiltAngle);
            compute_angle *= -1;
            // Example with maxTiltAngle 30: z 350 gives -10, negated to 10, so percentage is 0.33
            // and the target x is a third of a lane to the right. Any tilt of 30 degrees or more
            // reaches a full lane width.
            float percentage = compute_angle / maxTiltAngle;

            
            final_x_position = percentage * laneSize;
        }
        else// accelerometer
        {
            // Reads Unity's raw Input.acceleration rather than the player's input data.
            float accelerometerX = Input.acceleration.x;
            accelerometerX = Mathf.Clamp(accelerometerX, -accelerometerMaxRange, accelerometerMaxRange);
            
            // With accelerometerMaxRange 0.5, an x acceleration of 0.25 targets half a lane width.
            final_x_position = (accelerometerX / accelerometerMaxRange) * laneSize;
        }

        // Eases toward the target instead of jumping to it. With horizontalSpeed 5 at 0.02 s, t is
        // 0.1, so x covers 10% of the remaining gap this frame. Mathf.Lerp clamps t at 1.
        final_x_position = Mathf.Lerp(mainPlayer.MovingTransform.position.x, final_x_position, horizontalSpeed * Time.deltaTime);
        final_x_position = Mathf.Clamp(final_x_position, -laneSize, laneSize);
        // This is the x displacement for this frame, and it drives the roll.
        float currentFramePosition = final_x_position - original_x;
        var currentRotation = mainPlayer.MovingTransform.rotation;
        // The roll is proportional to the displacement and opposite in sign. For example, 0.05
        // units to the right with trolleyTiltForce 10 targets -0.5 degrees on z.
        Quaternion target = Quaternion.Euler(0, 0, -(currentFramePosition * trolleyTiltForce));
        mainPlayer.MovingTransform.rotation = Quaternion.Slerp(currentRotation, target, Time.deltaTime * trolleyTiltSpeed);
        
        computed_future_position.x = final_x_position;
        // Keeps y at or above 0, the height Enter set.
        computed_future_position.y = Mathf.Max(0, computed_future_position.y);
        return computed_future_position;
    }
    #endregion
}
