/*
 * Turns the main player's input on or off, as enableInputs says, and lets the tutorial continue at
 * once.
 */
using System.Collections;
using UnityEngine;

public class TutorialAction_ToggleInputs : TutorialAction
{
    [SerializeField]
    private bool enableInputs = false;

    public override IEnumerator Execute()
    {
        if(enableInputs)
        {
            MainPlayer.Instance.Input.Activate();
        }
        else
        {
            MainPlayer.Instance.Input.Deactivate();
        }
        return new NoOpYieldInstruction();
    }
}
