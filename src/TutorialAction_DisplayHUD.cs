/*
 * Shows the HUD through the canvas manager and lets the tutorial continue immediately.
 */
using SynoNix;
using System.Collections;
using UnityEngine;

public class TutorialAction_DisplayHUD : TutorialAction
{
    public override IEnumerator Execute()
    {
        CanvasManager.Instance.ShowHUD();
        return new NoOpYieldInstruction();
    }
}
