/*
 * Resting state that sets the animator to alive, still and facing straight, and forbids the
 * special egg.
 */
using UnityEngine;

public class IdleState : PlayerState
{
    public override bool CanUseSpecialEgg
    {
        get
        {
            return false;
        }
    }

    public override void Enter()
    {
        animator.SetBool("IsAlive", true);
        animator.SetFloat("Direction", 0);
        animator.SetFloat("Speed", 0);
    }
}
