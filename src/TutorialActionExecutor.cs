/*
 * Runs a tutorial as a coroutine: the TutorialAction components under this object execute in
 * hierarchy order, each returned enumerator finishing before the next action starts. Afterwards
 * the tutorial is marked complete, the executor destroys itself and the HUD may be shown again.
 * Base actions return NoOpYieldInstruction, whose keepWaiting is always false, so they finish
 * without waiting.
 */
using SynoNix;
using System.Collections;
using UnityEngine;

public class NoOpYieldInstruction : CustomYieldInstruction
{
    public override bool keepWaiting
    {
        get { return false; }
    }
}

public abstract class TutorialAction : MonoBehaviour
{
    public virtual IEnumerator Execute()
    { 
        return new NoOpYieldInstruction();
    }

    public virtual void Preload()
    {
    }
}

public class TutorialActionExecutor : MonoBehaviour
{
    private TutorialAction[] actions;
    private int actionIndex;

    public IEnumerator Run(TutorialData tutorial_data)
    {
        actions = GetComponentsInChildren<TutorialAction>();
        if(actions.Length == 0)
        {
            Debug.LogWarning("TutorialHandler has no actions!");
        }

        actionIndex = 0;
        while(actionIndex < actions.Length)
        {
            yield return actions[actionIndex].Execute();
            
            actionIndex++;
        }

        tutorial_data.Complete();
        PlayerProgressionManager.Instance.CompleteTutorial(tutorial_data);
        // Destroy is deferred to the end of the frame, so the HUD check below still runs.
        Destroy(gameObject);

        if (tutorial_data.CanDisplayHUDWhenFinished)
        {
            CanvasManager.Instance.HUDPanel.ToggleGamePanel(true);
        }
    }

    public void Preload()
    {
        var actions = GetComponentsInChildren<TutorialAction>();
        foreach (var action in actions)
        {
            action.Preload();
        }
    }
}
