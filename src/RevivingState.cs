/*
 * Pauses the player while reviving: Enter flags the animator as reviving, stops the run animation
 * and plays a random revive clip when any are set, and Exit clears reviving and marks the player
 * alive. The player is not grounded and cannot use the special egg.
 */
using UnityEngine;
using SynoNix;
using UniRx;

public class RevivingState : PlayerState
{
    [Header("RevivingState")]
    [SerializeField]
    AudioClip[] reviveAudioClips;

    public override bool CanUseSpecialEgg
    {
        get
        {
            return false;
        }
    }

    public override bool IsGrounded
    {
        get
        {
            return false;
        }
    }

    #region Player state overridde
    public override void Enter()
    {
        animator.SetBool("IsReviving", true);
        animator.SetFloat("Speed", 0);
        if (reviveAudioClips.Length > 0)
        {
            CanvasManager.Instance.PlaySfx(reviveAudioClips.GetRandomItem());
        }
    }

    public override void Exit()
    {
        animator.SetBool("IsReviving", false);
        animator.SetBool("IsAlive", true);
    }
    #endregion
}
