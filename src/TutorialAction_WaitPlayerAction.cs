/*
 * Holds the tutorial until the main player makes one chosen swipe. Input is activated and movement
 * disabled as soon as Execute builds the yield object, so the player can swipe but not move while
 * waiting.
 */
using System.Collections;
using UnityEngine;

public class TutorialAction_WaitPlayerAction : TutorialAction
{
    public enum PlayerActionType
    {
        SwipeLeft,
        SwipeRight,
        SwipeUp,
        SwipeDown,
    }

    [SerializeField]
    private PlayerActionType playerAction;

    public override IEnumerator Execute()
    {
        return new WaitPlayerActionYield(playerAction);
    }

    private class WaitPlayerActionYield : CustomYieldInstruction
    {
        private PlayerActionType playerAction;
        public WaitPlayerActionYield(PlayerActionType player_action)
        {
            playerAction = player_action;
            MainPlayer.Instance.Input.Activate();
            MainPlayer.Instance.Movement.enabled = false;
        }

        public override bool keepWaiting
        {
            get
            {
                // Each poll reads only the flag for the chosen direction; with SwipeLeft, a right
                // swipe keeps waiting.
                var wait = true;
                switch(playerAction)
                {
                    case PlayerActionType.SwipeLeft:
                        wait = !MainPlayer.Instance.Input.CurrentInputData.InputLeft;
                        break;
                    case PlayerActionType.SwipeRight:
                        wait = !MainPlayer.Instance.Input.CurrentInputData.InputRight;
                        break;
                    case PlayerActionType.SwipeUp:
                        wait = !MainPlayer.Instance.Input.CurrentInputData.InputUp;
                        break;
                    case PlayerActionType.SwipeDown:
                        wait = !MainPlayer.Instance.Input.CurrentInputData.InputDown;
                        break;
                }

                // On the matching swipe, movement is re-enabled and updated once right away, in
                // the same poll that ends the wait.
                if(!wait)
                {
                    MainPlayer.Instance.Movement.enabled = true;
                    MainPlayer.Instance.Movement.Update();
                }
                return wait;
            }
        }
    }
}
