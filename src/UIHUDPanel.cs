/*
 * Root HUD canvas panel that switches between its game, pause, resume-countdown and revive
 * sub-panels. The pause button pauses the game and shows the pause panel, the resume countdown
 * hides pause and game, and a player-death subscription made in Reset brings up the revive panel.
 * Start hides everything, so the death subscription exists only once Reset has been called.
 */
using SynoNix;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIHUDPanel : UICanvasPanel
{
    [SerializeField]
    private UIHUDGamePanel gamePanel;
    [SerializeField]
    private Button pauseButton;
    [SerializeField]
    private UIHUDPausePanel pausePanel;
    [SerializeField]
    private UIHUDResumeCountdownPanel resumeCountdownPanel;
    [SerializeField]
    private UIHUDRevivePanel revivePanel;

    private GameObject tutorialImageGO;
    /// <summary>
    /// Kept so Reset can dispose the previous death subscription; otherwise each Reset would add
    /// another handler.
    /// </summary>
    private IDisposable playerIsAliveSubscription;

    protected override void Awake()
    {
        base.Awake();

        pauseButton.OnClickAsObservable().Subscribe(_ =>
        {
            ShowPausePanel();
        });
    }

    protected void Start()
    {
        Hide();
        gamePanel.Hide();
        pausePanel.Hide();
        resumeCountdownPanel.Hide();
        revivePanel.Hide();
    }

    public void Reset()
    {
        gamePanel.Reset();
        pausePanel.Reset();

        if (playerIsAliveSubscription != null)
            playerIsAliveSubscription.Dispose();

        playerIsAliveSubscription = MainPlayer.Instance.IsAlive.Where(is_alive => is_alive == false).Subscribe(is_alive =>
        {
            ShowRevivePanel();
        });
    }

    //####### Panels display #######//
    public void ToggleGamePanel(bool is_active)
    {
        // While the revive panel is up nothing changes, so a toggle cannot cover or close the
        // revive choice.
        if (revivePanel.IsVisible)
            return;

        if (is_active)
            gamePanel.Show();
        else
            gamePanel.Hide();

        pausePanel.Hide();
        revivePanel.Hide();
    }

    public void ShowResumeCountdownPanel()
    {
        resumeCountdownPanel.Show();
        resumeCountdownPanel.StartCountdown();
        pausePanel.Hide();
        gamePanel.Hide();
    }

    private void ShowPausePanel()
    {
        GameManager.Instance.PauseGame();
        // The root panel itself starts hidden in Start, so it must be shown along with the pause
        // panel.
        Show();
        pausePanel.Show();
        gamePanel.Hide();
    }

    private void ShowRevivePanel()
    {
        // Another false from IsAlive would otherwise re-run Initialize, rebuilding the buttons and
        // restarting the background fade.
        if (revivePanel.IsVisible)
            return;

        gamePanel.Hide();
        revivePanel.Initialize();
        revivePanel.Show();
    }
}
