/*
 * Running state used for flight: entering does nothing, up, down and lane-change actions are
 * refused, and exiting runs the running exit, then switches the follow camera back to following.
 */
using UnityEngine;
using DG.Tweening;

public class FlyingState : RunningState
{
	[SerializeField] private float eggRaycastDistance = 1.0f;

	public override void Enter ()
	{
	}

	public override void Exit ()
	{
		base.Exit ();
		FollowCamera.Instance.SwitchToFollow ();
	}

	protected override bool CanDoDownAction ()
	{
		return false;
	}

	protected override bool CanDoUpAction ()
	{
		return false;
	}

	protected override void ChangeLane (bool is_right)
	{
	}

    private void TraceForEggs()
    {
        Vector3 raycast_origin = mainPlayer.MovingTransform.position;
        Vector3 raycast_direction = Vector3.forward;
        // Mask with only the Egg layer's bit set, so the ray hits nothing on other layers.
        int layerMask = 1 << LayerMask.NameToLayer("Egg");

        RaycastHit hit_info;
        bool raycast_hit = Physics.Raycast(raycast_origin, raycast_direction, out hit_info, eggRaycastDistance, layerMask);

        if (raycast_hit)
        {
            hit_info.collider.gameObject.GetComponent<Egg>().Collect();
        }
    }
}
