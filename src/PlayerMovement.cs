/*
 * Runs the player's state machine and forward speed. Each state is a sibling component; Update and
 * the physics callbacks are forwarded to the current state, and ChangeCurrentState exits the old
 * state before entering the new one. Speed starts at minSpeed, grows by the level's acceleration
 * within the min and max, and after a revive dips and tweens back. Revive moves the player through
 * a tween sequence before returning to running.
 */
using System;
using UnityEngine;
using DG.Tweening;
using SynoNix;
using UniRx;
using System.Collections;

public class PlayerMovement : MonoBehaviour
{
	public float Speed { get { return speed; } }
	public float BonusDodgeDistance
	{
		get
		{
			// Scales from 1x at minimum speed to the multiplier at maximum; with min 8, max 15 and
			// speed 11.5, ratio 0.5 gives 5 × 1.5 = 7.5.
			return bonusDodgeDistance * GetLerpedValueBySpeedRatio (bonusDodgeDistanceMultiplierMax);
		}
	}
	public float TimeToGoLaneAfterRotation { get { return timeToGoLaneAfterRotation; } }
	public IntReactiveProperty CurrentLane { get; private set; }
	public int PreviousLane { get; set; }
	public PlayerState CurrentState { get { return currentState; } }
	public JumpingState JumpState { get { return jumpingState; } }
	public float ScoreByDodge { get { return scoreByDodge; } }
	public bool IsReviving { get { return currentState == revivingState; } }
	public IReadOnlyReactiveProperty<bool> IsFlying { get { return isFlying; } }

	public LevelData.PlayerMovementLevelData CurrentMovementLevelData { get { return movementLevelData; } }
	public RunningState RunningState { get { return runningState; } }
	public float MinSpeed { get { return minSpeed; } }
	/// <summary>
	/// 0 at minSpeed and 1 at maxSpeed; outside that range Mathf.Lerp clamps it where it is used.
	/// </summary>
	public float RatioSpeed { get { return (speed - minSpeed) / (maxSpeed - minSpeed); } }
	public IObservable<Unit> NearMissObservable { get { return nearMissSubject; } }

	[SerializeField]
	private float maxSpeed = 15;
	[SerializeField]
	private float minSpeed = 8;
	[SerializeField]
	private float timeToGoLaneAfterRotation = 2;
	[SerializeField]
	private float speedAfterRevive = 10.34f;
	[SerializeField]
	private float timeToGoAfterRevive = 2f;
	[SerializeField]
	private float timeToRecupSpeed = 5f;
	[SerializeField]
	private float heightToRevive = 2;
	[SerializeField]
	private float bonusDodgeDistance = 5;
	[SerializeField]
	private float bonusDodgeDistanceMultiplierMax = 2;
	[SerializeField]
	private float scoreByDodge = 5;


	private float speed = 10;
	private Tweener tweenerReviveSpeed;
	private MainPlayer player;
	private PlayerState currentState;
	private RunningState runningState;
	private SlidingState slidingState;
	private JumpingState jumpingState;
	private IdleState idleState;
	private DeadState deadState;
	private RevivingState revivingState;
	private FlyingState flyingState;
	private GyroState gyroState;
	private BoolReactiveProperty isFlying;
	private Animator animator;
	private LevelData.PlayerMovementLevelData movementLevelData;
	private Subject<Unit> nearMissSubject = new Subject<Unit> ();

	/// <summary>
	/// Every state must be a component on this GameObject; the initial idle state is set without
	/// calling Enter.
	/// </summary>
	private void Awake ()
	{
		player = GetComponent<MainPlayer> ();
		runningState = GetComponent<RunningState> ();
		slidingState = GetComponent<SlidingState> ();
		jumpingState = GetComponent<JumpingState> ();
		idleState = GetComponent<IdleState> ();
		revivingState = GetComponent<RevivingState> ();
		deadState = GetComponent<DeadState> ();
		flyingState = GetComponent<FlyingState> ();
		gyroState = GetComponent<GyroState> ();
		animator = GetComponentInChildren<Animator> ();

		currentState = idleState;
		CurrentLane = new IntReactiveProperty (0);
		isFlying = new BoolReactiveProperty (false);
		speed = minSpeed;
	}

	public void Update ()
	{
		currentState.StateUpdate ();
	}

	public bool CanBeInPursuit ()
	{
		return currentState != revivingState && currentState != flyingState;
	}

	public void ResetLane ()
	{
		CurrentLane.Value = 0;
		player.MovingTransform.SetLocalX (0);
	}

	public float GetLerpedValueBySpeedRatio (float max_value)
	{
		return Mathf.Lerp (1, max_value, RatioSpeed);
	}

	/// <summary>
	/// Collision responses depend entirely on the current state.
	/// </summary>
	private void OnCollisionEnter (Collision collision_info)
	{
		currentState.HandleCollisionEnter (collision_info);
	}

	private void OnTriggerEnter (Collider collider_info)
	{
		currentState.HandleTriggerEnter (collider_info);
	}

	private void OnTriggerStay (Collider collider)
	{
		currentState.HandleTriggerStay (collider);
	}

	private void OnTriggerExit (Collider collider)
	{
		currentState.HandleTriggerLeave (collider);
	}

	public void Reset ()
	{
		animator.SetFloat ("FlyingPercent", -1);
		// A post-revive speed tween still running would overwrite the new run's speed.
		if (tweenerReviveSpeed != null)
		{
			tweenerReviveSpeed.Kill ();
		}
		speed = minSpeed;
		CurrentLane.Value = 0;
		GoToIdleState ();
	}

	public void GoToRunningState ()
	{
		ChangeCurrentState (runningState);
	}
	public void GoToGyroState ()
	{
		ChangeCurrentState (gyroState);
	}
	public void GoToSlidingState ()
	{
		ChangeCurrentState (slidingState);
	}

	public void GoToJumpingState ()
	{
		ChangeCurrentState (jumpingState);
	}

	public void GoToIdleState ()
	{
		ChangeCurrentState (idleState);
	}

	public void GoToDeadState ()
	{
		ChangeCurrentState (deadState);
	}

	public void GoToRevivingState ()
	{
		ChangeCurrentState (revivingState);
	}

	public void GoToFlyingState ()
	{
		ChangeCurrentState (flyingState);
		// Set after the change because ChangeCurrentState clears the flag when leaving flight,
		// including a re-entry from flying itself.
		isFlying.Value = true;
		// Stops the post-revive speed tween so it cannot keep overwriting speed during flight.
		if (tweenerReviveSpeed != null)
		{
			tweenerReviveSpeed.Kill ();
		}
	}

	/// <summary>
	/// Runs each frame, growing with the scaled time, so not while the game is paused. Does nothing
	/// until SetLevelData has run.
	/// </summary>
	public void UpdateSpeed ()
	{
		if (movementLevelData == null)
		{
			return;
		}
		if (movementLevelData.HasConstantSpeed)
		{
			// Constant speed is taken as is, without the min and max clamp.
			speed = movementLevelData.ConstantSpeed;
		}
		else
		{
			// With acceleration 0.2 and a 0.02-second frame, speed gains 0.004, then is held
			// between minSpeed and maxSpeed.
			speed += Time.deltaTime * movementLevelData.Acceleration;
			speed = Mathf.Clamp (speed, minSpeed, maxSpeed);
		}
	}

	public IEnumerator Revive (bool moves_to_end_of_tile)
	{
		GoToRevivingState ();
		Sequence sequence = null;

		if (moves_to_end_of_tile)
		{
			Transform block = TileManager.Instance.CurrentTile.EndBlock;

			// Rise to heightToRevive in 1 second, glide above the tile's end block over
			// timeToGoAfterRevive, then drop onto it in 1 second.
			sequence = DOTween.Sequence ()
				.Append (player.MovingTransform.DOMove (player.MovingTransform.position + Vector3.up * (heightToRevive - player.MovingTransform.position.y), 1))
				.Append (player.MovingTransform.DOMove (new Vector3 (block.position.x, heightToRevive, block.position.z), timeToGoAfterRevive))
				.Append (player.MovingTransform.DOMove (block.position, 1));
		}
		else
		{
			// Snaps up to the revive height, then eases down to the level's running height over 1
			// second.
			player.MovingTransform.position = player.MovingTransform.position + Vector3.up * (heightToRevive - player.MovingTransform.position.y);
			sequence = DOTween.Sequence ()
				.Append (player.MovingTransform.DOMoveY (movementLevelData.PositionY, 1));
		}

		// Suspends the calling coroutine until the sequence finishes.
		yield return sequence.Play ().WaitForCompletion ();

		CurrentLane.Value = 0;
		GoToRunningState ();
		// Speed drops to speedAfterRevive and tweens back; from 14 it falls to 10.34 and returns
		// to 14 over timeToRecupSpeed seconds.
		var current_speed = speed;
		speed = speedAfterRevive;
		tweenerReviveSpeed = DOTween.To (() => speed, (float value) =>
		{
			speed = value;
		}, current_speed, timeToRecupSpeed);
	}

	public void SetLevelData (LevelData.PlayerMovementLevelData level_data, float new_speed)
	{
		movementLevelData = level_data;
		// Clamped into range, so a requested 20 becomes 15 with the default maximum.
		speed = Mathf.Clamp (new_speed, minSpeed, maxSpeed);
	}

	public void CallNextNearMiss ()
	{
		nearMissSubject.OnNext (Unit.Default);
	}

	private void ChangeCurrentState (PlayerState state)
	{
		if (currentState == flyingState)
		{
			isFlying.Value = false;
		}
		// The old state's Exit runs first, so exits such as restoring sound effects or the follow
		// camera happen before the next Enter.
		currentState.Exit ();
		currentState = state;
		currentState.Enter ();
	}
}
