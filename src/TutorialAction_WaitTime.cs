/*
 * Waits waitTime seconds of scaled game time, so a changed time scale changes the real wait.
 */
using SynoNix;
using System.Collections;
using UnityEngine;

public class TutorialAction_WaitTime : TutorialAction
{
    [SerializeField]
    private float waitTime;

    public override IEnumerator Execute()
    {
        yield return new WaitForSeconds(waitTime);
    }
}
