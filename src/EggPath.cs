/*
 * Lays out a row of pooled eggs relative to its transform in one of three shapes: a straight line,
 * a jump arc built from a player speed and jump force, or a line that shifts one lane sideways
 * along a curve. Each generator walks the positions and hands them to a callback. Reset uses them
 * to rent and place eggs, and OnDrawGizmos reuses them to draw editor previews. Start fills the
 * path unless a cheat setting disables collectibles, and destroy and quit hand the children back
 * to the pool.
 */
using UnityEngine;
using System;
using SynoNix;

public class EggPath : MonoBehaviour
{
	[System.Serializable]
	public class PathLineData
	{
		public float Interval = 1f;
	}

	[System.Serializable]
	public class PathTrajectoryData
	{

	}

	[System.Serializable]
	public class PathLaneSwitchData : PathLineData
	{
		public bool ToTheRight = true;
		/// <summary>
		/// Number of straight eggs before the sideways curve begins.
		/// </summary>
		public int LaneSwitchStartEggIndex = 3;
		/// <summary>
		/// Number of eggs placed along the curve itself.
		/// </summary>
		public int LaneSwitchEggCount = 2;
	}

	class LaneSwitchSplinePositions
	{
		public Vector3 Start;
		public Vector3 LaneSwitchStart;
		public Vector3 LaneSwitchEnd;
		public Vector3 End;
	}

	public enum PathType
	{
		Line = 0,
		Trajectory = 1,
		LaneSwitch = 2,
	}

	[SerializeField]
	int eggCount = 0;

	[SerializeField]
	PooledObject[] randomPrefabs;

	[SerializeField]
	PooledObject firstPrefab;

	[SerializeField]
	PathType pathType;

	[SerializeField]
	PathLineData LineData;

	[SerializeField]
	PathTrajectoryData TrajectoryData;

	[SerializeField]
	PathLaneSwitchData LaneSwitchData;

	/// <summary>
	/// Defaults used by the jump arc and its gizmos until SetPlayerInfos replaces them.
	/// </summary>
	float playerMinSpeed = 10f;
	float playerMaxSpeed = 20f;
	float playerJumpForce = 5f;

	/// <summary>
	/// Lets only the first egg this component rents use firstPrefab. The flag is never set back, so
	/// a later Reset takes every egg from randomPrefabs.
	/// </summary>
	bool firstInstance = true;

	protected void Start()
	{
		if (CheatManager.Instance != null && CheatManager.Instance.Data.DisableCollectibles)
        {
			return;
        }

		Reset();
	}

	void OnDestroy()
    {
		// Runs once per child present on entry, each pass returning child 0.
		for(int i = transform.childCount - 1; i >= 0; --i)
        {
			transform.GetChild(0).GetComponent<PooledObject>().ReturnToPool();
        }
	}

	protected void OnApplicationQuit()
    {
		for (int i = transform.childCount - 1; i >= 0; --i)
		{
			transform.GetChild(0).GetComponent<PooledObject>().ReturnToPool();
		}
	}

	public void Reset()
	{
		transform.DestroyChildren();

		switch (pathType)
		{
			case PathType.Line:
				GeneratePositionsOnLine((position) => InstantiateEgg(position));
				break;

			case PathType.Trajectory:
				// Runtime arcs use the running state's speed, while the gizmos preview both the
				// min and max speeds.
				GeneratePositionsOnTrajectory(MainPlayer.Instance.Movement.RunningState.StateSpeed, (current_position, previous_position) => InstantiateEgg(current_position));
				break;

			case PathType.LaneSwitch:
				GeneratePositionsOnLaneSwitch((current_position, previous_position) => InstantiateEgg(current_position));
				break;
		}
	}

	public void OnDrawGizmos()
	{
		switch (pathType)
		{
			case PathType.Line:
				Gizmos.color = Color.cyan;
				Gizmos.DrawLine(transform.position, transform.position + transform.forward * LineData.Interval * eggCount);
				GeneratePositionsOnLine((position) => DrawEgg(position));
				break;

			case PathType.Trajectory:
				Gizmos.color = Color.yellow;
				GeneratePositionsOnTrajectory(playerMinSpeed, (current_position, previous_position) => { DrawEgg(current_position); Gizmos.DrawLine(previous_position, current_position); });
				Gizmos.color = Color.cyan;
				GeneratePositionsOnTrajectory(playerMaxSpeed, (current_position, previous_position) => { DrawEgg(current_position); Gizmos.DrawLine(previous_position, current_position); });
				break;

			case PathType.LaneSwitch:
				Gizmos.color = Color.cyan;
				LaneSwitchSplinePositions splines = GeneratePositionsOnLaneSwitch((current_position, previous_position) => { Gizmos.DrawWireSphere(current_position, 0.5f); Gizmos.DrawLine(previous_position, current_position); });

				Gizmos.color = Color.red;
				Gizmos.DrawCube(splines.Start, Vector3.one * 0.5f);
				Gizmos.DrawCube(splines.LaneSwitchStart, Vector3.one * 0.5f);
				Gizmos.DrawCube(splines.LaneSwitchEnd, Vector3.one * 0.5f);
				Gizmos.DrawCube(splines.End, Vector3.one * 0.5f);
				break;
		}
	}

	public void SetPlayerInfos(float min_speed, float max_speed, float jump_force)
    {
		playerMinSpeed = min_speed;
		playerMaxSpeed = max_speed;
		playerJumpForce = jump_force;
	}

	void GeneratePositionsOnLine(Action<Vector3> callback)
	{
		for (int i = 0; i < eggCount; ++i)
		{
			callback(transform.position + transform.forward * i * LineData.Interval);
		}
	}

	void GeneratePositionsOnTrajectory(float player_speed, Action<Vector3, Vector3> callback)
	{
		Vector2 speed_vector = new Vector2(player_speed, playerJumpForce);
		// Airtime of a launch with vertical speed v under gravity g is 2v/g. For example, jump
		// force 5 with gravity -9.81 gives about 1.02 s, so at speed 10 the arc spans about 10.2
		// units.
		float jump_time = 2f * speed_vector.y / -Physics.gravity.y;
		float trajectoryLenght = jump_time * player_speed;

		// Starts half the arc behind the transform, so the apex sits on the transform.
		Vector3 origin = transform.position - transform.forward * trajectoryLenght * .5f;

		Vector3 previous = origin;

		// An eggCount of 0 produces no positions.
		for (int i = 0, count = eggCount; i < count; ++i)
		{
			// local_time is really the forward distance; dividing by speed below turns it into
			// time. A single egg sits at the top of the arc.
			float local_time = count > 1 ? (trajectoryLenght / (count - 1)) * i : trajectoryLenght * .5f;
			// Projectile height at forward distance x is x*vy/vx - g*x^2/(2*vx^2). With vy 5, vx
			// 10 and x 5.1 this gives about 1.27, the apex.
			float y_offset = local_time * speed_vector.y / speed_vector.x - 0.5f * (-Physics.gravity.y) * (local_time * local_time / (speed_vector.x * speed_vector.x));

			Vector3 current = origin + transform.forward * local_time;
			current += Vector3.up * y_offset;

			callback(current, previous);

			previous = current;
		}
	}

	LaneSwitchSplinePositions GeneratePositionsOnLaneSwitch(Action<Vector3, Vector3> callback)
	{
		LaneSwitchSplinePositions splines = new LaneSwitchSplinePositions();

		splines.Start = transform.position;
		// Lies at the end of the straight part, e.g. start index 3 and interval 1 give 3 units
		// forward.
		splines.LaneSwitchStart = transform.position + transform.forward * LaneSwitchData.LaneSwitchStartEggIndex * LaneSwitchData.Interval;

		Vector3 right = transform.right;
		if (!LaneSwitchData.ToTheRight)
		{
			right *= -1f;
		}

		// Eggs left after the straight and curved parts, e.g. 8 eggs with start index 3 and curve
		// count 2 leaves 3.
		int second_egg_count = eggCount - LaneSwitchData.LaneSwitchStartEggIndex - LaneSwitchData.LaneSwitchEggCount;
		// The sideways shift is one lane width from the options data.
		splines.LaneSwitchEnd = splines.LaneSwitchStart + transform.forward * LaneSwitchData.LaneSwitchEggCount * LaneSwitchData.Interval + right * OptionsManager.Instance.Data.LaneSize;
		splines.End = splines.LaneSwitchEnd + transform.forward * second_egg_count * LaneSwitchData.Interval;

		Vector3 previous = splines.Start;

		// The first egg sits one interval ahead of the transform, unlike the line shape, which
		// puts its first egg on the transform.
		for (int i = 0; i < LaneSwitchData.LaneSwitchStartEggIndex; ++i)
		{
			Vector3 position = previous + transform.forward * LaneSwitchData.Interval;
			callback(position, previous);
			previous = position;
		}

		for (int i = 0; i < LaneSwitchData.LaneSwitchEggCount; ++i)
		{
			// The parameter runs from 1/count up to 1, e.g. a count of 2 gives 0.5 then 1, so no
			// curve egg repeats the last straight one.
			Vector3 position = SynoNix.Math.CatmulRomInterpolation(splines.Start, splines.LaneSwitchStart, splines.LaneSwitchEnd, splines.End, (i + 1f) / (float)LaneSwitchData.LaneSwitchEggCount);
			callback(position, previous);
			previous = position;
		}

		for (int i = 0; i < second_egg_count; ++i)
		{
			// The straight eggs resume from the last curve position.
			Vector3 position = previous + transform.forward * LaneSwitchData.Interval;
			callback(position, previous);
			previous = position;
		}

		return splines;
	}

	void DrawEgg(Vector3 position)
	{
		Gizmos.DrawWireSphere(position, 0.5f);
	}

	void InstantiateEgg(Vector3 position)
	{
		PooledObject eggPrefab = null;

		if (firstInstance && firstPrefab != null)
        {
			eggPrefab = firstPrefab;
			firstInstance = false;
		}
		else
        {
			eggPrefab = randomPrefabs.GetRandomItem();
		}

		// A null prefab or a failed rent skips only this position, and the remaining eggs are
		// still placed.
		if (eggPrefab == null)
			return;

		PooledObject eggInstance = PoolManager.Instance.Rent(eggPrefab);
		if (eggInstance == null)
			return;

		PathableObject egg = eggInstance.GetComponent<PathableObject>();
		if (egg != null)
		{
			// SetPathPosition parents the egg under this path, which is how OnDestroy finds it
			// among the children.
			egg.SetPathPosition(transform, position);
		}
	}
}
