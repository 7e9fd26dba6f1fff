/*
 * Closes the most recently opened canvas window and lets the tutorial move on at once.
 */
using SynoNix;
using System.Collections;
using UnityEngine;

public class TutorialAction_ClosePanel : TutorialAction
{
    public override IEnumerator Execute()
    {
        CanvasManager.Instance.CloseLastWindow();
        return new NoOpYieldInstruction();
    }
}
