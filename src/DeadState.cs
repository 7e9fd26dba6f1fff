/*
 * Death state that disallows the special egg, sets the animator's dead flag and trigger, and
 * toggles sound-effect volume off until exit.
 */
using UnityEngine;
using SynoNix;

public class DeadState : IdleState
{
	public override bool CanUseSpecialEgg
	{
		get
		{
			return false;
		}
	}

	public override void Enter ()
	{
		animator.SetBool ("IsAlive", false);
		animator.SetTrigger ("Die");
		AudioManager.Instance.ToggleAudioMixerSfxVolume (false);
	}

	public override void Exit ()
	{
		AudioManager.Instance.ToggleAudioMixerSfxVolume (true);
	}
}
