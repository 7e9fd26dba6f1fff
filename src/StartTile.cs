/*
 * Runs the opening tile of a game. On Start it places the player at a start point, puts the camera
 * in menu state and begins spawning pooled decoration movers, one at a time. LaunchGame stops that
 * spawning. If the cheat data disables the intro, it jumps straight to running; otherwise it plays
 * a tween that moves the camera behind a follower before the start cinematic. The callback given
 * to LaunchGame is stored and passed on to FollowCamera.PlayStartCinematic.
 */
using System.Collections;
using SynoNix;
using UnityEngine;
using DG.Tweening;

public class StartTile : Tile {
	/// <summary>
	/// Set in Awake; if several StartTiles exist, the last one to wake is kept.
	/// </summary>
	public static StartTile Instance { get; private set; }

	[SerializeField] private float goBehindFollowerTime = 1.0f;
	[SerializeField] private Transform playerStart;
	[SerializeField] private Transform cameraTransform;
	[SerializeField] private Follower follower;
	[SerializeField] private AnimationCurve goBehindPollyCurve;

	/// <summary>
	/// Bounds of the random pause before each mover spawns; with both at the default of 2, the gap
	/// is always 2 seconds.
	/// </summary>
	[SerializeField] private float waitTimeMinBetweenMovingObjects = 2.0f;
	[SerializeField] private float waitTimeMaxBetweenMovingObjects = 2.0f;

	[SerializeField] private DecorationMoveGameObject[] movingGameObjects;
	[SerializeField] private Transform[] movingGameObjectStartPoints;

	private System.Action onEndCinematicAction;
	/// <summary>
	/// Set when the game launches. The spawn coroutine checks it before starting and after each
	/// pause, so a mover already on its way finishes its run.
	/// </summary>
	private bool mustStopMovingObjects;

	/// <summary>
	/// The last mover rented by the spawn loop. OnDestroy returns it only while it is still a child
	/// of this tile.
	/// </summary>
	private DecorationMoveGameObject movingObjectInstance;

	protected override void Awake() {
		base.Awake();

		Instance = this;
		// Takes the decoration already in this tile's hierarchy and fills the protected field that
		// Tile.Decoration returns.
		tileDecoration = GetComponentInChildren<TileDecoration>();
	}

	protected void Start() {
		// Without a main player, nothing is placed and no movers spawn.
		if (MainPlayer.Instance == null) { return; }

		mustStopMovingObjects = false;

		MainPlayer.Instance.transform.CopyTransform(playerStart);
		FollowCamera.Instance.GoToMenuState(cameraTransform);

		StartCoroutine(InstantiateMovingObject());
	}

	protected void OnApplicationQuit() {
		mustStopMovingObjects = false;
	}

	protected void OnDestroy() {
		mustStopMovingObjects = false;
		// One that ended its move is in its pool already.
		if (movingObjectInstance != null && movingObjectInstance.transform.parent == transform) {
			movingObjectInstance.ReturnToPool(0);
		}
	}

	public void LaunchGame(System.Action on_end_cinematic_action) {
		onEndCinematicAction = on_end_cinematic_action;

		// With this cheat flag, the follower tween is skipped and QuickStart sets the running
		// state directly.
		if (CheatManager.Instance.Data.DisableIntroCinematic) {
			QuickStart();
			return;
		}

		StartFollower();
	}

	private void QuickStart() {
		Transform player_transform = MainPlayer.Instance.transform;

		player_transform.rotation = Quaternion.identity;

		MainPlayer.Instance.Movement.ResetLane();
		MainPlayer.Instance.Movement.GoToRunningState();
		FollowCamera.Instance.TeleportBehindPlayer();
		FollowCamera.Instance.PlayStartCinematic(onEndCinematicAction);
		FollowCamera.Instance.ResetLane();
		mustStopMovingObjects = true;
	}


	private void StartFollower() {
		mustStopMovingObjects = true;

		Transform player_transform = MainPlayer.Instance.transform;

		follower.StartRun();

		// Over goBehindFollowerTime, the camera moves to a point 10 units along this tile's
		// forward from the follower and 2 units up, turning to the follower's rotation, while the
		// player turns to identity; all three use the same curve. On completion the player starts
		// running, the start cinematic plays with the stored callback and the follower is
		// destroyed 2.5 seconds later.
		DOTween.Sequence()
			.Append(FollowCamera.Instance.transform.DOMove(follower.transform.position + transform.forward * 10.0f + Vector3.up * 2.0f, goBehindFollowerTime).SetEase(goBehindPollyCurve))
			.Join(FollowCamera.Instance.transform.DORotateQuaternion(follower.transform.rotation, goBehindFollowerTime).SetEase(goBehindPollyCurve))
			.Join(player_transform.DORotateQuaternion(Quaternion.identity, goBehindFollowerTime).SetEase(goBehindPollyCurve))
			.OnComplete(() => {
				MainPlayer.Instance.Movement.GoToRunningState();
				FollowCamera.Instance.PlayStartCinematic(onEndCinematicAction);
				Destroy(follower.gameObject, 2.5f);
			}).Play();

		// A separate sequence resets the player's lane halfway through: at 0.5 seconds with the
		// default time of 1.
		DOTween.Sequence()
			.AppendInterval(goBehindFollowerTime / 2)
			.AppendCallback(MainPlayer.Instance.Movement.ResetLane).Play();
	}

	private IEnumerator InstantiateMovingObject() {
		// Ends at once if either array is empty or the game has already launched.
		if (movingGameObjectStartPoints.Length == 0 || movingGameObjects.Length == 0 || mustStopMovingObjects) { yield break; }

		while (true) {
			yield return new WaitForSeconds(Random.Range(waitTimeMinBetweenMovingObjects, waitTimeMaxBetweenMovingObjects));

			if (mustStopMovingObjects) { break; }

			DecorationMoveGameObject prefab = movingGameObjects.GetRandomItem();
			Transform start_point = movingGameObjectStartPoints.GetRandomItem();
			movingObjectInstance = PoolManager.Instance.Rent(prefab) as DecorationMoveGameObject;

			// Parents the mover to this tile, which is the condition OnDestroy checks before
			// returning it.
			movingObjectInstance.transform.SetParent(transform);
			movingObjectInstance.transform.CopyTransform(start_point);

			// Waits frame by frame until the mover is inactive in the hierarchy, so at most one
			// mover from this loop is out at a time.
			while (movingObjectInstance.gameObject.activeInHierarchy) { yield return null; }
		}
	}
}
