/*
 * Pause menu with settings, home, resume and replay buttons plus a list of the current level's
 * missions. Awake wires each button and creates three mission elements under the missions panel.
 * Show fills them from the current level unless the player is at max level. Home and replay first
 * run the shared fade panel's FadeIn and act only in its callback, while resume hands off to the
 * HUD panel's countdown.
 */
using DG.Tweening;
using SynoNix;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIHUDPausePanel : UICanvasPanel
{
    [Header("Links")]
    [SerializeField]
    private Button settingsButton;
    [SerializeField]
    private Button homeButton;
    [SerializeField]
    private Button resumeButton;
    [SerializeField]
    private Button replayButton;
    [SerializeField]
    private RectTransform missionsPanel;
    [SerializeField]
    private GameObject missionsBackgroundGameObject;

    [Header("Prefabs")]
    [SerializeField]
    private UISettingsPanel   settingsPanelPrefab;
    [SerializeField]
    private UIHUDResumeCountdownPanel resumeCountdownPanel;
    [SerializeField]
    private UIHUDMissionPanelElement missionPanelElementPrefab;

    private UIHUDMissionPanelElement[] missionPanelElementInstances;


    protected override void Awake()
    {
        base.Awake();

        settingsButton.OnClickAsObservable().Subscribe(_ =>
        {
            CanvasManager.Instance.OpenModalWindow(settingsPanelPrefab, false);
        });

        homeButton.OnClickAsObservable().Subscribe(_ =>
        {
            // Going home waits for the fade to finish, so the switch happens while the screen is
            // covered.
            FadeIn(() =>
            {
                GameManager.Instance.GoHome();
            });
        });

        resumeButton.OnClickAsObservable().Subscribe(_ =>
        {
            CanvasManager.Instance.HUDPanel.ShowResumeCountdownPanel();
        });

        replayButton.OnClickAsObservable().Subscribe(_ =>
        {
            FadeIn(() =>
            {
                GameManager.Instance.RelaunchGame();
                // This panel is hidden in the same fade callback, after the relaunch call.
                Hide();
            });
        });

        // Exactly three elements exist, and Show indexes them by mission index, so a level's
        // mission list must hold at most three entries.
        missionPanelElementInstances = new UIHUDMissionPanelElement[3];

        for (int i = 0; i < 3; i++)
        {
            UIHUDMissionPanelElement missionPanelElement = GameObject.Instantiate(missionPanelElementPrefab);
            missionPanelElement.transform.SetParent(missionsPanel, false);

            missionPanelElementInstances[i] = missionPanelElement;
        }
    }

    public override void Show()
    {
        base.Show();

        if (PlayerProgressionManager.Instance.IsMaxLevel)
        {
            missionsBackgroundGameObject.gameObject.SetActive(false); // We added the Mission panel under the GreyBacground so we will desactivate it as well when no more mission are left.
        }
        else
        {
            // Only the first Missions.Count elements are re-initialized; any others keep what they
            // showed before.
            for (int i = 0; i < PlayerProgressionManager.Instance.CurrentLevelData.Missions.Count; i++)
            {
                UIHUDMissionPanelElement element = missionPanelElementInstances[i];
                element.Initialize(PlayerProgressionManager.Instance.CurrentLevelData.Missions[i]);
            }
        }
    }

    public void Reset()
    {
        // Hides the countdown panel linked in this pause panel's own field.
        resumeCountdownPanel.Hide();
    }

    private void FadeIn(System.Action callback)
    {
        CanvasManager.Instance.FadePanel.FadeIn(() =>
        {
            callback();
        });
    }
}
