/*
 * Holds a prop's placement settings: a flag for rotating on the right lane and a depth. In the
 * editor it draws that depth as a blue line centered on the prop along its forward axis, with a
 * small cube at each end.
 */
using UnityEngine;

public class Prop : MonoBehaviour
{
	[SerializeField]
	private bool rotateOnRightLane;

	[SerializeField]
	private float depth = 5.0f;

	public bool RotateOnRightLane { get { return rotateOnRightLane; } }
	public float Depth { get { return depth; } }

	public void OnDrawGizmos()
	{
		Gizmos.color = Color.blue;

		Vector3 from = transform.position - transform.forward * depth * 0.5f;
		Vector3 to = transform.position + transform.forward * depth * 0.5f;

		// Sets both ends to world height 1, so the gizmo ignores the prop's own height.
		from.y = 1.0f;
		to.y = 1.0f;

		Gizmos.DrawWireCube(from, Vector3.one * 0.3f);
		Gizmos.DrawLine(from, to);
		Gizmos.DrawWireCube(to, Vector3.one * 0.3f);
	}
}
