/*
 * Moves the object along its own forward axis at a fixed speed each frame, but only after StartRun
 * sets the running animation flag and enables the component.
 */
using UnityEngine;

public class Follower : MonoBehaviour 
{
	[SerializeField]
	private float speed;
	
	private Animator animator;
	
	protected void Awake () 
	{
		this.animator = GetComponentInChildren<Animator>();
		enabled = false;
	}
	
	protected void Update () 
	{
		Vector3 l_NewPosition = transform.position;
		// Scaled by frame time, so speed 4 at 0.02 s per frame moves 0.08 units.
		l_NewPosition += transform.forward * Time.deltaTime * this.speed;
		transform.position = l_NewPosition;
	}
	
	public void StartRun()
	{
		if(this.animator != null)
		{
			this.animator.SetBool("IsRunning", true);
		}
		
		enabled = true;
	}
}
