/*
 * Shows a tutorial panel as a modal window. Preload builds the panel ahead of time, parented under
 * this action and inactive; otherwise Execute instantiates it on first use, and later calls reuse
 * that instance.
 */
using SynoNix;
using System.Collections;
using UnityEngine;

public class TutorialAction_DisplayPanel : TutorialAction
{
    [SerializeField] private UITutorialPanel panelPrefab;
    private UITutorialPanel panelInstance;

    public override IEnumerator Execute()
    {
        if (panelInstance == null)
        {
            panelInstance = Instantiate(panelPrefab);
        }
        CanvasManager.Instance.OpenModalWindow(panelInstance, false, true);
        return new NoOpYieldInstruction();
    }

    public override void Preload()
    {
        if(panelPrefab == null)
        {
            return;
        }
        panelInstance = Instantiate(panelPrefab);
        panelInstance.transform.SetParent(transform, true);
        panelInstance.gameObject.SetActive(false);
    }
}
