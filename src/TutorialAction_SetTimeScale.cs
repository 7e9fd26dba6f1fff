/*
 * Changes the time scale gradually through TimeScaleManager and holds the tutorial until the
 * change reports it has ended.
 */
using SynoNix;
using System.Collections;
using UnityEngine;

public class TutorialAction_SetTimeScale : TutorialAction
{
    [SerializeField]
    private float timeScale = 1f;
    [SerializeField]
    private float transitionSpeed = 1f;

    public override IEnumerator Execute()
    {
        return new SetTimeScaleYield(timeScale, transitionSpeed);
    }

    private class SetTimeScaleYield : CustomYieldInstruction
    {
        private bool transitionEnded;

        public SetTimeScaleYield(float time_scale, float transition_speed)
        {
            // The lerp starts when Execute builds this object, and OnLerpEnded sets the flag that
            // ends the wait.
            TimeScaleManager.Instance.LerpTimeScale(time_scale, transition_speed, OnLerpEnded);
        }

        public override bool keepWaiting
        {
            get
            {
                return !transitionEnded;
            }
        }

        private void OnLerpEnded()
        {
            transitionEnded = true;
        }
    }
}
