/*
 * Holds the tutorial until the main player has moved a set distance forward along z.
 */
using System.Collections;
using UnityEngine;

public class TutorialAction_WaitDistance : TutorialAction
{
    [SerializeField]
    private float distance = 10;

    public override IEnumerator Execute()
    {
        return new WaitDistanceYield(distance);
    }

    private class WaitDistanceYield : CustomYieldInstruction
    {
        private float targetDistance;

        public WaitDistanceYield(float distance)
        {
            // Measured from where the player is when Execute runs: at z 40 with distance 10, the
            // wait ends once z reaches 50.
            targetDistance = MainPlayer.Instance.transform.position.z + distance;
        }

        public override bool keepWaiting
        {
            get
            {
                return (MainPlayer.Instance.transform.position.z < targetDistance);
            }
        }
    }
}
