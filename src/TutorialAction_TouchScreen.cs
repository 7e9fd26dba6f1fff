/*
 * Holds the tutorial until the screen is touched, with player movement switched off meanwhile.
 */
using System.Collections;
using UnityEngine;

public class TutorialAction_TouchScreen : TutorialAction
{
    public override IEnumerator Execute()
    {
        return new WaitTouchScreenYield();
    }

    private class WaitTouchScreenYield : CustomYieldInstruction
    {
        public WaitTouchScreenYield()
        {
            MainPlayer.Instance.Movement.enabled = false;
        }

        public override bool keepWaiting
        {
            get
            {
                // Polled each frame: movement is enabled again only when a touch is seen, which
                // also ends the wait.
                var keep_waiting = (Input.touchCount == 0);
                MainPlayer.Instance.Movement.enabled = !keep_waiting;
                return keep_waiting;
            }
        }
    }
}
