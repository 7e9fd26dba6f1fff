/*
 * Counts down from timerDuration before resuming a paused game, scaling and updating the number
 * each second while player input is off. The tween sequence runs on unscaled time, so it advances
 * while the game is paused. Its completion restores input, resumes the game and swaps this panel
 * for the game panel.
 */
using DG.Tweening;
using SynoNix;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UIHUDResumeCountdownPanel : UICanvasPanel
{
    [SerializeField]
    private Text text;
    [SerializeField]
    private UIHUDGamePanel gamePanel;

    [SerializeField]
    private AudioClip countDownAudioClip;

    [SerializeField]
    private int timerDuration = 3;
    private int timer;

    protected override void Awake()
    {
        base.Awake();

        text.text = timerDuration.ToString();
    }

    public void StartCountdown()
    {
        enabled = true;

        timer = timerDuration;
        text.text = timer.ToString();

        //We don't want the user to be able to move
        MainPlayer.Instance.Input.Deactivate();

        // Each loop takes 1 s (0.5 s to scale 1, then 0.5 s to scale 3). With timerDuration 3 the
        // text goes 3, 2, 1, 0 with a sound at each step, and OnComplete runs after 3 s.
        // SetUpdate(true) makes it ignore Time.timeScale.
        DOTween.Sequence().SetUpdate(true).SetLoops(timerDuration)
                          .Append(text.rectTransform.DOScale(1f, .5f))
               .Append(text.rectTransform.DOScale(3f, .5f))
                          .OnStepComplete(() =>
                          {
                              timer--;

                              text.text = timer.ToString();
                              CanvasManager.Instance.PlaySfx(countDownAudioClip);
                          })
                          .OnComplete(() =>
                          {
                              MainPlayer.Instance.Input.Activate();
                              GameManager.Instance.ResumeGame();
                              Hide();
                              gamePanel.Show();
                          })
                          .SetUpdate(true);
    }
}
